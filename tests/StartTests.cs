// The start: a new game's layout, and a saved game resumed on the same PlayerPrefs.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from Play.New, so the saved-game test writes its save and then reads it back
/// through Play.Start in the same run.
/// </summary>
public class StartTests
{
	/// <summary>
	/// Passes when the component's position lies within 0.01 units of the expected point.
	/// </summary>
	static void Near(Vector3 a, Component b) => Assert.True((a - b.transform.position).magnitude < 0.01f);

	[Fact]
	public void NewGamePlacesTheFleetAndAsksForTheDrivingMode()
	{
		MainGameplay m = Play.New();
		Transform[] sp = m.map.spawnpoints_by_id;
		Assert.Equal(new[] { 0, 5 }, m.vehicles.ConvertAll(v => v.main_id));
		Near(sp[0].position, m.vehicles[0]);
		Near(sp[1].position, m.vehicles[1]);
		Assert.Equal(new[] { 8, 10, 13, 16, 18 }, m.machineries.ConvertAll(t => t.main_id));
		int[] at = { 2, 4, 5, 6, 3 };
		// Pairs each machinery with a spawnpoint: id 8 at spawnpoint 2, id 10 at 4, id 13 at 5, id
		// 16 at 6, id 18 at 3.
		for (int i = 0; i < 5; i++) Near(sp[at[i]].position, m.machineries[i]);
		// Seven markers, as many as the two vehicles and five machineries together.
		Assert.Equal(7, m.minimap.vehicles.Count);
		Assert.False(m.minimap.minimap_farms[0].lock_mark.activeSelf);
		Assert.True(m.minimap.minimap_farms[1].lock_mark.activeSelf);
		Assert.True(m.Panel_choose_drivingmode.activeSelf);
		Assert.False(m.Panel_Dashboard.activeSelf || m.Panel_Left.activeSelf || m.Panel_Right.activeSelf);
		Assert.Equal(1, Level.GetFirstStart());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SavedGameResumesWhereItWasLeft()
	{
		MainGameplay m = Play.New();
		Play.Do("main DrivingModeSet", "wait 1.5", "input SteerRight true", "input Gas true", "wait 2", "input Gas false");
		// a bought tractor1 is listed last now, but before combina0 (id 5) once resumed in id order
		Play.Do("main SpawnVehicle 1", "main SwitchActiveVehicle");
		// With the bought tractor appended, the list runs ids 0, 5, 1, so index 1 is the combine.
		Vehicle c = m.vehicles[1];
		c.combine_harvest_progress = 37f;
		c.harvested_plant_type = 1;
		c.current_fuel_left = 150.6f;
		Trailer r = m.machineries[3];
		r.percent_loaded = 22f;
		r.plant_type = 1;
		r.transform.position = new Vector3(5f, 0f, -12f);
		m.money = 12345;
		m.sky_script.Cycle.Hour = 18.5f;
		m.animals.milk = 3;
		m.animals.egs = 4;
		m.animals.cheese = 5;
		// Paints 32 points on the row z = 40, from x = -19 up to 18.75 in steps of 1.25.
		for (float x = -19f; x < 20f; x += 1.25f) m.farms[0].Paint(new Vector3(x, 0f, 40f));
		int painted = m.farms[0].paintedPixels, fuel = (int)m.vehicles[0].current_fuel_left;
		Vector3 tractor = m.vehicles[0].transform.position;
		float yaw = m.vehicles[0].transform.eulerAngles.y;
		Assert.True(tractor.z > 5f && tractor.x > 1f);
		m.SaveGame();

		// Resumed in id order (0, 1, 5), the combine moves to index 2, which is why the checks
		// below use vehicles[2].
		m = Play.Start();
		Assert.Equal((2, 5), (m.curr_driving_vehicle, Play.Driven.main_id));
		Near(tractor, m.vehicles[0]);
		Assert.Equal(yaw, m.vehicles[0].transform.eulerAngles.y, 2);
		Near(new Vector3(15f, 0f, 0f), m.vehicles[2]);
		Near(new Vector3(5f, 0f, -12f), m.machineries[3]);
		// Fuel comes back as a whole number: 150.6 returns as 150.
		Assert.Equal((fuel, 150f), (m.vehicles[0].current_fuel_left, m.vehicles[2].current_fuel_left));
		Assert.Equal((37f, 1), (m.vehicles[2].combine_harvest_progress, m.vehicles[2].harvested_plant_type));
		Assert.True(m.machineries[3].percent_loaded == 22f && m.machineries[3].remorca_porumb.activeSelf);
		Assert.Equal("12,345", m.val_money.text);
		Assert.Equal(18.5f, m.sky_script.Cycle.Hour);
		Assert.Equal((3, 4, 5), (m.animals.milk, m.animals.egs, m.animals.cheese));
		Assert.Equal((painted, 3), (m.farms[0].paintedPixels, m.farms[0].GetProgressBar()));
		Assert.Empty(Host.Errors);
	}
}
