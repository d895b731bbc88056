// Switching, fields, fuel, rescue and the minimap, through the example's scene.
using UnityEngine;
using Xunit;

/// <summary>
/// Every test starts from a new game through Begin or Play.New, and commands go through Do so that
/// any printed error fails the test at once.
/// </summary>
public class FieldTests
{
	static MainGameplay M => Play.main;
	static Vehicle V => Play.Driven;

	/// <summary>
	/// Play.Do returns only what these lines printed, so an error from an earlier call cannot fail
	/// a later one.
	/// </summary>
	static void Do(params string[] lines)
	{
		Assert.DoesNotContain("error:", Play.Do(lines));
	}

	/// <summary>
	/// activeInHierarchy is false under an inactive parent, so On here means actually visible.
	/// </summary>
	static bool On(GameObject g) => g.activeInHierarchy;

	// A new game in button mode, the handbrake released.
	static void Begin()
	{
		Play.New();
		Do("level SetDrivingMode 1", "main DrivingModeSet", "wait 1.5");
	}

	// Puts the driven vehicle just in front of machine i: its body touches the hitch.
	static Trailer Hitch(int i)
	{
		Trailer t = M.machineries[i];
		// Three units ahead along z the body touches the hitch; the 0.1 s wait lets the hitch
		// happen before the assert checks it.
		V.transform.position = t.transform.position + new Vector3(0f, 0f, 3f);
		Do("wait 0.1");
		Assert.Same(t, V.trailer);
		return t;
	}

	[Fact]
	public void SwitchingDrivesTheNextVehicle()
	{
		Begin();
		// The first four tutorial steps are closed so that switching vehicles can open step 4.
		Do("tutorial CloseCurrent", "tutorial CloseCurrent", "tutorial CloseCurrent", "tutorial CloseCurrent");
		Hitch(1);
		Assert.True(On(M.btn_detach));
		Do("main SwitchActiveVehicle", "wait 0.5");
		Assert.Equal(1, M.curr_driving_vehicle);
		// The vehicle left behind keeps its handbrake on, and the one taken over has it off.
		Assert.Equal(1f, M.vehicles[0].vController.handbrakeValue);
		Assert.Equal(0f, M.vehicles[1].vController.handbrakeValue);
		Assert.Equal(M.vehicles[1].cameras[0].position, M.main_camera.transform.position);
		Assert.Same(M.vehicles[1].gameObject, M.GetComponent<AI_Traffic>().truck);
		Assert.False(On(M.btn_detach));
		Assert.True(M.tutorial.tutorial_containers[4].activeSelf);
		Assert.True(M.map.tutorial_triggers[3].activeSelf);
		Assert.False(M.map.tutorial_triggers[0].activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SwitchingAwayFromAutoDriveAndBackWithATrailer()
	{
		Begin();
		Hitch(1);
		Do("vehicle AutoDrive", "main SwitchActiveVehicle");
		// A vehicle left on auto drive keeps its handbrake off, and step 4 does not open while
		// earlier steps are unclosed.
		Assert.Equal(0f, M.vehicles[0].vController.handbrakeValue);
		Assert.False(M.tutorial.tutorial_containers[4].activeSelf);
		Assert.True(M.map.tutorial_triggers[0].activeSelf);
		Do("main SwitchActiveVehicle");
		Assert.Equal(0, M.curr_driving_vehicle);
		Assert.Equal(1f, M.vehicles[1].vController.handbrakeValue);
		Transform p = V.cameras[0];
		// With a trailer hitched the camera sits trailer_distance behind the vehicle's camera
		// point, along that point's forward.
		Assert.Equal(p.position - p.forward * M.main_camera.trailer_distance, M.main_camera.transform.position);
		Assert.True(On(M.btn_detach) && On(M.sprite_autodrive_ledon));
	}

	[Fact]
	public void PlowingField0FromTheStart()
	{
		Play.New();
		// tilt steering: to the plow at spawnpoint 4, onto its hitch head-on, then back north into field 0
		Do("level SetDrivingMode 0", "main DrivingModeSet", "wait 1.5", "input Gas true", "wait 2.5",
			"tilt 1", "wait 1.8", "tilt 0", "wait 3.7", "tilt 1", "wait 1.8", "tilt 0", "wait 1.2");
		Assert.Same(M.machineries[1], V.trailer);
		Do("tilt 1", "wait 1.8", "tilt 0", "wait 3", "tilt 1", "wait 1.8", "tilt 0", "wait 5");
		Assert.Equal(0, V.current_farm);
		Assert.True(On(M.msg_plow) && On(M.btn_work) && On(M.btn_autodrive) && On(M.sprite_work_plowing));
		Assert.False(On(M.sprite_work_ledon));
		Do("vehicle Work true");
		Assert.True(On(M.sprite_work_ledon));
		Assert.Equal("0 %", M.val_progress.text);
		Do("input Gas false", "vehicle AutoDrive", "wait 2");
		Assert.True(On(M.sprite_autodrive_ledon));
		// Auto drive holds the speed above 29 with the gas released; turning it off drops the gas
		// to 0 and the speed below 29.
		Assert.True(V.vController.vehicleSpeed > 29f);
		Assert.NotEqual("0 %", M.val_progress.text);
		Assert.Equal(M.farms[0].GetProgressBar() + " %", M.val_progress.text);
		Do("vehicle AutoDrive", "wait 1");
		Assert.True(V.vController.gas == 0f && V.vController.vehicleSpeed < 29f);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CombineWithAHeaderFillsFromField0UpToItsCapacity()
	{
		Begin();
		Do("main SwitchActiveVehicle");
		Hitch(0);
		// With capacity 20 the harvest stops at 20, and 20 / 20 shows as 100 %.
		V.combine_capacity = 20f;
		V.transform.position = new Vector3(0f, 0f, 40f);
		Do("vehicle Work true", "input Gas true", "wait 2");
		Assert.NotEqual("0 %", M.val_progress.text);
		Do("wait 3");
		Assert.Equal((20f, 0), (V.combine_harvest_progress, V.harvested_plant_type));
		Assert.Equal("100 %", M.val_progress.text);
		// the corn header on a new strip
		Do("vehicle DetachTrailer");
		Hitch(4);
		V.combine_capacity = 40f;
		// Ten to the left is a strip the first header has not cut; the corn header fills it as
		// plant type 1 up to the new capacity of 40.
		V.transform.position = new Vector3(-10f, 0f, 40f);
		Do("wait 5");
		Assert.Equal((40f, 1), (V.combine_harvest_progress, V.harvested_plant_type));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BuyingField1AndChoosingSeed()
	{
		Begin();
		Trailer plow = Hitch(1);
		// This spot lies in field 1, not yet owned, so the purchase message shows and work is not
		// offered.
		V.transform.position = new Vector3(-80f, 0f, 50f);
		Do("wait 0.1");
		Assert.True(On(M.msg_purchase_field));
		Assert.False(On(M.btn_work));
		// 20000 is not enough; with 50000 the purchase leaves exactly 0, so the field costs 50000.
		Do("main PurchaseField");
		Assert.True(On(M.msg_not_enough));
		Assert.Equal(0, Level.GetOwnedFarm(1));
		M.money = 50000;
		Do("main PurchaseField");
		Assert.Equal(0, M.money);
		Assert.Equal(1, Level.GetOwnedFarm(1));
		Assert.False(M.minimap.minimap_farms[1].lock_mark.activeSelf);
		Assert.True(On(M.btn_work) && !On(M.msg_not_enough));
		// Choosing a seed type closes the refill message but leaves the plough at 0; only the
		// seeder at machine 2 takes type 1.
		Do("main Fuel", "main SetSeederSeedType 1");
		Assert.False(On(M.msg_refill));
		Assert.Equal(0, plow.semanatoare_tip_seed);
		Do("vehicle DetachTrailer");
		Trailer seeder = Hitch(2);
		Do("main SetSeederSeedType 1");
		Assert.Equal(1, seeder.semanatoare_tip_seed);
	}

	[Fact]
	public void RefuellingAfterDriving()
	{
		Begin();
		Do("input Gas true", "wait 3");
		float left = V.current_fuel_left;
		Assert.True(left < 200f && M.fuel_bar.value < 1f);
		Do("input Gas false", "wait 2", "main Fuel");
		// Cost is 0.3 per missing unit of a 200 tank, truncated: 190 left gives (int)(10 × 0.3) =
		// 3 $.
		int cost = (int)((200f - V.current_fuel_left) * 0.3f);
		Assert.True(On(M.msg_refill));
		Assert.Equal(cost + " $", M.val_total_fuel_cost.text);
		Do("main Refill");
		// the full-screen ad, played to its end, credits 1000
		Assert.Equal(20000 - cost + 1000, M.money);
		Assert.Equal(200f, V.current_fuel_left);
		Assert.True(M.ding.isPlaying && !On(M.msg_refill));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RefillWithoutMoneyAndAnEmptyTank()
	{
		Begin();
		V.current_fuel_left = 0.01f;
		Do("input Gas true", "wait 0.5");
		Assert.Equal(0f, V.current_fuel_left);
		Assert.True(On(M.msg_out_of_fuel));
		Do("main CloseMsgPanel", "wait 1");
		Assert.False(On(M.msg_out_of_fuel));
		// A full tank from empty costs (int)(200 × 0.3) = 60, so 59 is one short and neither fuel
		// nor money changes.
		M.money = 59;
		Do("main Fuel", "main Refill");
		Assert.True(On(M.msg_not_enough));
		Assert.Equal(0f, V.current_fuel_left);
		Assert.Equal(59, M.money);
	}

	[Fact]
	public void RescueTakesTheVehicleToARescuePoint()
	{
		Begin();
		Hitch(1);
		Do("vehicle Work true", "vehicle AutoDrive", "wait 2", "main Rescue");
		// A rescue costs 500, so 20000 becomes 19500, and the trailer is put back on the hitch
		// point.
		Assert.Equal(19500, M.money);
		Assert.Equal(M.map.rescue_points[0].position, V.transform.position);
		Assert.Equal(V.trailer_attach.position, V.trailer.transform.position);
		Assert.False(V.working || V.auto_driving);
		Assert.Equal(200f, V.current_fuel_left);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RescueRules()
	{
		Begin();
		Do("main Rescue", "main Rescue");
		// its own body now stands within 10 of the first point: the last one is taken
		Assert.Equal(M.map.rescue_points[1].position, V.transform.position);
		// 499 is below the 500 fee, so the vehicle stays put.
		M.money = 499;
		V.transform.position = Vector3.zero;
		Do("main Rescue");
		Assert.True(On(M.msg_not_enough));
		Assert.Equal(Vector3.zero, V.transform.position);
		// During a pause a rescue opens pause panel 2 in place of panel 3 and charges nothing.
		Do("key Escape", "main Rescue");
		Assert.True(M.pause_menu.panels[2].activeSelf && !M.pause_menu.panels[3].activeSelf);
		Assert.Equal(499, M.money);
	}

	[Fact]
	public void MinimapZoomsInAndOut()
	{
		Begin();
		Camera c = M.Minimap_camera.GetComponent<Camera>();
		Do("main MinimapZoom");
		Assert.Same(M.minimap_big_texture, c.targetTexture);
		// The big view uses orthographic size 505 and hides the dashboard; the small one returns
		// to 85.
		Assert.Equal(505f, c.orthographicSize);
		Assert.True(On(M.minimap_big) && !On(M.Panel_Dashboard));
		Assert.Equal(M.minimap.icon_scale_big, M.minimap.vehicles[0].localScale.x);
		Do("main MinimapZoom");
		Assert.Same(M.minimap_small_texture, c.targetTexture);
		Assert.Equal(85f, c.orthographicSize);
		Assert.True(!On(M.minimap_big) && On(M.Panel_Dashboard));
		Assert.Equal(M.minimap.icon_scale_small, M.minimap.vehicles[0].localScale.x);
	}
}
