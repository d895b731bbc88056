// Driving mode, pedals, dashboard, pause and buying, through the example's scene.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a fresh scene through Play.New or Play.Start, which replace Play's static scene
/// and command runner. Tests also share PlayerPrefs, Time and Console across the process, so the
/// assembly attribute in ScriptTests turns off parallel runs.
/// </summary>
public class DrivingTests
{
	/// <summary>
	/// activeSelf reads only the object's own flag, so a panel counts as shown here even under an
	/// inactive parent; FieldTests checks activeInHierarchy instead.
	/// </summary>
	static bool On(GameObject g) => g.activeSelf;

	// The driven vehicle's turn after 2 s of gas in this driving mode, with steering sensitivity 0.5.
	static float Turn(int mode, params string[] controls)
	{
		// Play.Start is used rather than Play.New because New calls PlayerPrefs.DeleteAll itself
		// and would wipe the sensitivity set here; Start also skips New's Random.InitState(1).
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetFloat("sensitivity", 0.5f);
		Play.Start();
		// The 1.5 s wait comes before any control, as in Begin in FieldTests, whose comment says
		// the handbrake is released by then.
		Play.Do("level SetDrivingMode " + mode, "main DrivingModeSet", "wait 1.5");
		Play.Do(controls);
		Play.Do("input Gas true", "wait 2");
		Assert.Empty(Host.Errors);
		// DeltaAngle folds the yaw into -180..180, so a right turn is positive and a left one
		// negative: a yaw of 350 returns -10.
		return Mathf.DeltaAngle(0f, Play.Driven.transform.eulerAngles.y);
	}

	/// <summary>
	/// Returns what Console prints during one command line, which Play.Do's own return does not
	/// hold; the finally puts the old writer back even if the command throws.
	/// </summary>
	static string Logged(string line)
	{
		var was = System.Console.Out;
		var log = new System.IO.StringWriter();
		System.Console.SetOut(log);
		try { Play.Do(line); } finally { System.Console.SetOut(was); }
		return log.ToString();
	}

	[Fact]
	public void ChosenDrivingModeShowsItsControlsAndTheFirstTutorialStep()
	{
		MainGameplay m = Play.New();
		Play.Do("level SetDrivingMode 2", "main DrivingModeSet");
		Assert.True(!On(m.Panel_choose_drivingmode) && On(m.Panel_Dashboard) && On(m.tutorial.tutorial_containers[0]));
		// The wheel mode (2) leaves steerTime at 0 on every vehicle, and the button mode (1) later
		// sets it to 2.
		Assert.All(m.vehicles, v => Assert.Equal(0f, v.vController.steerTime));
		Assert.True(m.steering_wheel.enabled && m.steering_wheel.visible && !On(m.btn_steer_left));
		Assert.True(On(m.map.tutorial_triggers[0]) && !On(m.map.tutorial_triggers[1]));
		Vector3 t = m.map.tutorial_triggers[0].transform.position;
		// The guide line runs from (0, 100.5, 0) to the first tutorial trigger's x and z, with
		// both ends lifted to 100.5.
		Assert.Equal(new Vector3(t.x, 100.5f, t.z), m.line_renderer.GetPosition(1));
		Assert.Equal(new Vector3(0f, 100.5f, 0f), m.line_renderer.GetPosition(0));
		Play.Do("level SetDrivingMode 1", "main DrivingModeSet");
		Assert.All(m.vehicles, v => Assert.Equal(2f, v.vController.steerTime));
		Assert.True(On(m.btn_steer_right) && !m.steering_wheel.enabled && !m.steering_wheel.visible);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void EachModeSteersByItsControl()
	{
		float tilt = Turn(0, "tilt 1");
		Assert.True(tilt > 5f);
		// tilt 1 x sensitivity 0.5 steers as half the wheel's lock
		Assert.Equal(tilt, Turn(2, "wheel Turn 45"), 2);
		// In button mode the SteerLeft button wins over a right tilt of 1, giving a left turn
		// below -5 degrees.
		Assert.True(Turn(1, "tilt 1", "input SteerLeft true") < -5f);
	}

	[Fact]
	public void GasDrivesAndTheBrakeStops()
	{
		MainGameplay m = Play.New();
		// No mode is chosen and the gas goes in with no wait after DrivingModeSet, so at 0.8 s the
		// dashboard still reads 0; by 2.8 s it has risen.
		Play.Do("main DrivingModeSet", "input Gas true", "wait 0.8");
		Assert.Equal("0", m.val_speed.text);
		Play.Do("wait 2");
		Assert.True(int.Parse(m.val_speed.text) > 0);
		Play.Do("input Gas false", "input Brake true", "wait 2");
		Assert.Equal("0", m.val_speed.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GearsFuelDragAndRepair()
	{
		MainGameplay m = Play.New();
		Vehicle v = Play.Driven;
		VehicleController c = v.vController;
		Drivetrain d = c.drivetrain;
		VehicleLight light = v.reverse_lights[0];
		MeshRenderer lamp = light.GetComponent<MeshRenderer>();
		// AutoGearSwitch from rest picks gear 0, reverse: the reverse lamp takes its on material
		// and the vehicle backs past z = -1.
		Play.Do("main DrivingModeSet", "wait 1.5", "main AutoGearSwitch", "input Gas true", "wait 1");
		Assert.Equal(0, d.gear);
		Assert.True(On(m.gear_reverse) && !On(m.gear_drive));
		Assert.Same(light.matOn, lamp.material);
		Assert.True(v.transform.position.z < -1f);
		Play.Do("input Gas false", "input Brake true", "wait 2", "input Brake false", "main AutoGearSwitch");
		Assert.Equal(2, d.gear);
		Assert.True(On(m.gear_drive) && !On(m.gear_reverse));
		Assert.Same(light.matOff, lamp.material);
		// Three shifts up from gear 2 end at 4, so at least one is absorbed at the top.
		Play.Do("controller ManualUp", "controller ManualUp", "controller ManualUp");
		Assert.Equal(4, d.gear);
		// Five shifts down from 4 end at 0, so the fifth is absorbed at the bottom.
		for (int i = 0; i < 5; i++) Play.Do("controller ManualDown");
		Assert.Equal(0, d.gear);
		v.current_fuel_left = 0f;
		Play.Do("main AutoGearSwitch", "input Gas true", "wait 1");
		Assert.Equal(0f, d.velo);
		// Refuelled and driven 3 s, air drag exceeds 20 and the body's real speed stays below the
		// drivetrain's velo.
		v.current_fuel_left = 100f;
		Play.Do("wait 3");
		Assert.True(v.GetComponent<AerodynamicResistance>().dragForce > 20f);
		Assert.True(v.GetComponent<Rigidbody>().velocity.magnitude < d.velo);
		// The repair restores maxPower 100, maxRPM 2500 and damageLevel 0 whatever lowered values
		// it finds.
		d.maxPower = 40f;
		d.maxRPM = 900f;
		c.damageLevel = 3;
		Play.Do("controller RepairCar");
		Assert.Equal(new[] { 100f, 2500f, 0f }, new[] { d.maxPower, d.maxRPM, c.damageLevel });
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DashboardShowsTheDrivenVehicle()
	{
		MainGameplay m = Play.New();
		Play.Do("main DrivingModeSet", "input Gas true", "wait 1.5");
		Assert.True(On(m.transition.gameObject));
		Play.Do("wait 1.5");
		Assert.False(On(m.transition.gameObject));
		Vector3 p = Play.Driven.transform.position;
		Assert.Equal("20,000", m.val_money.text);
		Assert.True(m.fuel_bar.value < 1f && m.fuel_bar.value == Play.Driven.fuel_percent);
		// The minimap camera hangs 150 above the driven vehicle's x and z, and the sky sits on its
		// position.
		Assert.Equal(new Vector3(p.x, 150f, p.z), m.Minimap_camera.position);
		Assert.Equal(p, m.sky_transform.position);
		Assert.True(m.farm_ambient_sound.isPlaying);
		m.sky_script.Cycle.Hour = 22f;
		Host.Frame();
		Assert.False(m.farm_ambient_sound.isPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ProgressOfTrailerFieldAndCombine()
	{
		MainGameplay m = Play.New();
		Play.Do("main DrivingModeSet", "wait 1.5", "main AutoGearSwitch", "input Gas true", "wait 1.3", "input Gas false", "input Brake true", "wait 0.5");
		Trailer r = m.machineries[3];
		Assert.Same(r, Play.Driven.trailer);
		// 30 loaded of a capacity of 120 is 30 / 120 = 0.25, shown as 25 %.
		r.percent_loaded = 30f;
		r.trailer_load_capacity = 120f;
		Play.Do("wait 0.1");
		Assert.Equal("25 %", m.val_progress.text);
		// While this tipping trailer is hitched the combine's unload point is shown; with the
		// plough below it is hidden.
		Assert.True(On(m.val_progress.gameObject) && On(m.vehicles[1].combine_unload_point));

		// a bought tractor on a bought plough, working in field 0
		Play.Do("vehicle DetachTrailer", "main SpawnVehicle 11", "main SpawnVehicle 1", "main SpawnVehicle 2");
		Play.Do("main SwitchActiveVehicle", "main SwitchActiveVehicle", "main SwitchActiveVehicle");
		Assert.Same(m.machineries[5], Play.Driven.trailer);
		Play.Driven.transform.position = new Vector3(0f, 0f, 40f);
		// Paint is called 32 times along z = 60, x from -19 to 18.75 in steps of 1.25, before the
		// plough works; the check then wants more than 32 painted pixels.
		for (float x = -19f; x < 20f; x += 1.25f) m.farms[0].Paint(new Vector3(x, 0f, 60f));
		Play.Do("vehicle Work true", "input Brake false", "input Gas true", "wait 1");
		Assert.True(m.farms[0].paintedPixels > 32);
		Assert.Equal(m.farms[0].GetProgressBar() + " %", m.val_progress.text);
		Assert.False(On(m.vehicles[1].combine_unload_point));

		Play.Do("main SwitchActiveVehicle", "main SwitchActiveVehicle");
		m.vehicles[1].combine_harvest_progress = 40f;
		Play.Do("wait 0.1");
		Assert.Equal("40 %", m.val_progress.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void PauseStopsTheGameUntilResumed()
	{
		MainGameplay m = Play.New();
		Play.Do("main DrivingModeSet", "wait 1.5");
		m.msg_plow.SetActive(true);
		Play.Do("key Escape");
		// Pausing zeroes both time scale and listener volume, and gas during the pause leaves the
		// vehicle at the origin.
		Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
		Assert.True(On(m.Panel_Pause) && On(m.pause_menu.panels[3]));
		Assert.Equal(("20,000", "0:00:00"), (m.pause_menu.val_money.text, m.pause_menu.val_total_time.text));
		Assert.False(On(m.Panel_Dashboard) || On(m.msg_plow) || On(m.tutorial.tutorial_containers[0]));
		Play.Do("input Gas true", "wait 1");
		Assert.Equal(Vector3.zero, Play.Driven.transform.position);
		Play.Do("input Gas false", "key Escape");
		Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
		Assert.True(!On(m.Panel_Pause) && On(m.Panel_Dashboard) && On(m.tutorial.tutorial_containers[0]));
		// a step closed before the pause stays closed after it
		m.tutorial.CloseCurrent();
		Play.Do("key Escape", "key Escape");
		Assert.False(On(m.tutorial.tutorial_containers[1]));
		// the last step shown over a pause, then closed: the next pause shows none
		Play.Do("set tutorial curr_tut 9", "tutorial ShowNext", "key Escape", "key Escape", "tutorial CloseCurrent", "key Escape", "key Escape");
		Assert.Equal(-1, System.Array.FindIndex(m.tutorial.tutorial_containers, On));
		// a second save adds only the time played since the first
		Play.Do("main SaveGame", "wait 2.1", "main SaveGame", "key Escape");
		Assert.Equal("0:00:03", m.pause_menu.val_total_time.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BoughtVehiclesTakeThePurchaseSpawnpointsInTurn()
	{
		MainGameplay m = Play.New();
		Transform[] sp = m.map.spawnpoints_new_purchased;
		// The achievement line goes to Console, so Logged is needed to see it.
		Assert.Contains("unlockAchievement YOUR_ACHIEVEMENT_ID_2", Logged("main SpawnVehicle 1"));
		Vehicle t = m.vehicles[2];
		// Purchases take the purchase spawnpoints in turn: id 1 at sp[0], id 11 at sp[1], then id
		// 2 back at sp[0].
		Assert.Equal((1, sp[0].position), (t.main_id, t.transform.position));
		// Minimap icons 7 and 8 go to the first two purchases.
		Assert.Same(m.minimap.vehicles[7], t.minimap_icon);
		Assert.Equal(1, Level.GetOwnedVehicle(1));
		Play.Do("main SpawnVehicle 11");
		Trailer p = m.machineries[5];
		Assert.Equal((11, sp[1].position), (p.main_id, p.transform.position));
		Assert.Same(m.minimap.vehicles[8], p.minimap_icon);
		Play.Do("main SpawnVehicle 2");
		Assert.Equal((3, sp[0].position), (m.vehicles[3].runtime_id, m.vehicles[3].transform.position));
		Assert.Empty(Host.Errors);
	}
}
