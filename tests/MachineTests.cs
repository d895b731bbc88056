// Headlights, ads, trailers, the tutorial and the graphics tier, through the example's scene.
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests reach Play's scene through M, rebuilt by each Play.New or Play.Start; Hitch, ToCombine and
/// ToSale are driving scripts meant to run in that order from a new game.
/// </summary>
public class MachineTests
{
	static MainGameplay M => Play.main;

	// What the ad and achievement stand-ins log while the action runs.
	static string Log(System.Action action)
	{
		// Swaps Console's writer for the action's duration and returns what was printed; the
		// finally restores it even when the action throws.
		TextWriter old = System.Console.Out;
		StringWriter w = new StringWriter();
		System.Console.SetOut(w);
		try { action(); } finally { System.Console.SetOut(old); }
		return w.ToString();
	}

	/// <summary>
	/// One string holds several command lines separated by semicolons.
	/// </summary>
	static void Lines(string script) => Play.Do(script.Split(';'));

	static bool Lit(VehicleLight l) => l.GetComponent<MeshRenderer>().material.name == "light_on";

	[Fact]
	public void HeadlightsLightTheBeamsAndFollowTheDrivenVehicle()
	{
		Play.New();
		Lines("level SetDrivingMode 1;main DrivingModeSet;vehicle Headlights 1");
		Vehicle tractor = Play.Driven;
		Assert.True(Lit(tractor.low_beams[0]) && !Lit(tractor.high_beams[0]) && M.sprite_low_beam.activeSelf && !M.sprite_lights_off.activeSelf);
		Lines("vehicle Headlights 2");
		Assert.True(!Lit(tractor.low_beams[1]) && Lit(tractor.high_beams[1]) && M.sprite_high_beam.activeSelf && !M.sprite_low_beam.activeSelf);
		// The dashboard sprite follows the driven vehicle: the other one shows lights off, and
		// switching back shows the tractor's high beam again.
		Lines("main SwitchActiveVehicle");
		Assert.True(M.sprite_lights_off.activeSelf && !M.sprite_high_beam.activeSelf);
		Lines("main SwitchActiveVehicle");
		Assert.True(M.sprite_high_beam.activeSelf && !M.sprite_lights_off.activeSelf);
		Lines("vehicle Headlights 0");
		Assert.True(!Lit(tractor.low_beams[0]) && !Lit(tractor.high_beams[0]) && M.sprite_lights_off.activeSelf && !M.sprite_high_beam.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CompletedAdViewAddsToTheMoneyEarnedSinceTheSave()
	{
		Play.New();
		// The save stores 20000; 20000 + 700 + the ad's 1000 = 21700 reaches both money and the
		// stored value, which leaves nothing spent on fuel.
		M.SaveGame();
		M.money += 700;
		Assert.Contains("loadModule inapp: played to its end", Log(() => Lines("main Fuel;main Refill")));
		Assert.Equal(21700, M.money);
		Assert.Equal(21700, Level.GetMoney());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AdsShowOnTheirTriggersUnlessRemoved()
	{
		Assert.Contains("createBanner", Log(() => Play.New()));
		// Closing with no message open plays no ad; with the animals message open the close plays
		// one and credits 1000.
		Assert.DoesNotContain("loadModule inapp", Log(() => M.CloseMsgPanel()));
		Lines("msg_animals SetActive true");
		Assert.Contains("loadModule inapp: played", Log(() => M.CloseMsgPanel()));
		Assert.Equal(21000, M.money);

		// The remove_ads preference survives Play.Start, which unlike Play.New does not delete
		// preferences; after it no ad service is logged and money stays at 21000.
		PlayerPrefs.SetInt("remove_ads", 1);
		M.SaveGame();
		string log = Log(() =>
		{
			Play.Start();
			M.msg_animals.SetActive(true);
			M.CloseMsgPanel();
			M.Refill();
		});
		Assert.DoesNotContain("AdMob", log);
		Assert.DoesNotContain("AppTracker", log);
		Assert.Equal(21000, M.money);
		Assert.Empty(Host.Errors);
	}

	// From the start: reverse tractor0 onto remorca0's hitch; then an S-curve to combina0's unload point, backing the trailer in.
	const string Hitch = "level SetDrivingMode 0;main DrivingModeSet;wait 1.5;main AutoGearSwitch;input Gas true;wait 1.4;input Gas false;"
		+ "input Brake true;wait 1;input Brake false";
	/// <summary>
	/// ToCombine expects the tractor at rest with the brake released, as Hitch ends; its first
	/// AutoGearSwitch selects drive and the second reverse, to back the trailer in.
	/// </summary>
	const string ToCombine = "main AutoGearSwitch;tilt 1;input Gas true;wait 2.3;tilt -1;wait 1.3;tilt 0;input Gas false;input Brake true;"
		+ "wait 1.5;input Brake false;main AutoGearSwitch;input Gas true;wait 1.7;input Gas false;input Brake true;wait 1;input Brake false";
	// Then a U-turn to the sale point, the trailer first.
	const string ToSale = "main AutoGearSwitch;tilt 1;input Gas true;wait 2.84;tilt 0;wait 1.24;tilt 1;wait 1.8;tilt 0;wait 4.7;input Gas false";

	[Fact]
	public void TippingTrailerCarriesTheCombinesHarvestToTheSalePoint()
	{
		Play.New();
		Vehicle combine = M.vehicles[1];
		Trailer trailer = M.machineries[3];
		Lines(Hitch);
		Assert.Same(trailer, Play.Driven.trailer);
		Assert.True(M.btn_detach.activeSelf && trailer.GetComponent<Rigidbody>().constraints == RigidbodyConstraints.None);
		combine.combine_harvest_progress = 40f;
		Lines(ToCombine);
		Assert.Equal(Play.Driven.trailer_attach.position, trailer.transform.position);
		// In 4.4 s the combine's 40 moves fully into the trailer and its unload particles stop.
		Lines("wait 4.4");
		Assert.Equal(0f, combine.combine_harvest_progress);
		Assert.Equal(40f, trailer.percent_loaded);
		Assert.False(combine.unload_particles.emit);

		// The tutorial is set to step 9 so the sale opens that step.
		Lines("set tutorial curr_tut 9;" + ToSale);
		// On the sale point the tractor is held by its handbrake while the bed tips to between -1
		// and -20 degrees.
		Assert.Equal(1f, Play.Driven.vController.handbrakeValue);
		Assert.InRange(Mathf.DeltaAngle(0f, trailer.remorca_pivot_bena.localEulerAngles.x), -20f, -1f);
		Lines("wait 4.5");
		Assert.Equal(22000, M.money); // 40 units at 25, and the ad's 1000
		Assert.True(M.msg_sold_harvest.activeSelf && M.tutorial.tutorial_containers[9].activeSelf);
		// After the sale the handbrake is let go, and the bed is back at 0 within 4 s.
		Assert.Equal(0f, Play.Driven.vController.handbrakeValue);
		Lines("wait 4");
		Assert.Equal(0f, trailer.remorca_pivot_bena.localEulerAngles.x);
		// back onto the point with the trailer empty: the tractor is not held
		Vector3 at = Play.Driven.transform.position;
		float yaw = Play.Driven.transform.eulerAngles.y;
		// Leaving and re-entering the point, one frame each, with an empty trailer starts its
		// particles but does not hold the tractor.
		Place(Play.Driven, at.x, at.z - 30f, yaw);
		Place(Play.Driven, at.x, at.z, yaw);
		Assert.True(trailer.remorca_particles.emit);
		Assert.Equal(0f, Play.Driven.vController.handbrakeValue);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Puts the vehicle on the ground at y 0 with the given yaw and runs one frame so the scene
	/// responds before the next check.
	/// </summary>
	static void Place(Vehicle v, float x, float z, float heading = 0f)
	{
		v.transform.position = new Vector3(x, 0f, z);
		v.transform.rotation = Quaternion.Euler(0f, heading, 0f);
		Host.Frame();
	}

	[Fact]
	public void TrailerLoadStopsWhenFullDetachFreezesItAndOnlyAWorkingPlowCuts()
	{
		Play.New();
		Lines("level SetDrivingMode 1;main DrivingModeSet;wait 1.1");
		Vehicle tractor = Play.Driven, combine = M.vehicles[1];
		Trailer remorca = M.machineries[3], plow = M.machineries[1];
		Place(tractor, 0f, -5f);
		Assert.Same(remorca, tractor.trailer);
		remorca.percent_loaded = 90f;
		combine.combine_harvest_progress = 40f;
		// 90 loaded takes only 10 more: the trailer stops at 100 and the combine keeps 40 - 10 =
		// 30.
		Place(tractor, 10.6f, 6.8f);
		Lines("wait 2");
		Assert.Equal(100f, remorca.percent_loaded);
		Assert.Equal(30f, combine.combine_harvest_progress);
		Assert.False(combine.unload_particles.emit);
		// Leaving and coming back with a full trailer moves nothing more; the combine stays at 30.
		Place(tractor, 0f, -20f);
		Place(tractor, 10.6f, 6.8f);
		Lines("wait 1");
		Assert.Equal(30f, combine.combine_harvest_progress);

		// Once detached, the trailer's body is frozen, so driving off leaves it exactly where it
		// stood and ready to attach again.
		Lines("vehicle DetachTrailer");
		Vector3 at = remorca.transform.position;
		Lines("input Gas true;wait 1;input Gas false");
		Assert.Equal(at, remorca.transform.position);
		Assert.Equal(RigidbodyConstraints.FreezeAll, remorca.GetComponent<Rigidbody>().constraints);
		Assert.True(remorca.can_be_attached && tractor.trailer == null && !M.btn_detach.activeSelf);

		Place(tractor, 50f, 3f);
		Assert.Same(plow, tractor.trailer);
		Place(tractor, 20f, 40f, -90f);
		Farm field = M.farms[0];
		// Driving through the field with the plough not working leaves plant 1 at stage 0; with
		// work on, plant 0 drops to -1 and tot_cu_plants becomes 1.
		Lines("input Gas true;wait 3.5");
		Assert.Equal(0, field.plants[1].current_stage);
		Lines("vehicle Work 1;wait 2.5");
		Assert.Equal(-1, field.plants[0].current_stage);
		Assert.Equal(1, field.tot_cu_plants);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// Index of the first active tutorial step, or -1 when none is shown.
	/// </summary>
	static int Panel() => System.Array.FindIndex(M.tutorial.tutorial_containers, g => g.activeSelf);

	[Fact]
	public void TutorialWalksItsStepsToTheEnd()
	{
		Play.New();
		Lines("level SetDrivingMode 1;main DrivingModeSet");
		for (int step = 0; step < 10; step++)
		{
			Assert.Equal(step, M.tutorial.curr_tut);
			Assert.Equal(step, Panel());
			Lines("tutorial CloseCurrent");
			Assert.Equal(-1, Panel());
			Lines("tutorial ShowNext");
		}
		// After the tenth step ShowNext leaves curr_tut at 100 and shows nothing.
		Assert.Equal(100, M.tutorial.curr_tut);
		Assert.Equal(-1, Panel());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SavedGameResumesTheStoredTutorialStepOrUnlocksTheAchievement()
	{
		Play.New();
		Lines("set tutorial curr_tut 5;main SaveGame");
		// A saved step resumes one earlier, 5 as 4, and the driving-mode panel is skipped; 0 stays
		// 0, and 10 resumes as 9 with no step shown and the achievement logged.
		Play.Start();
		Assert.Equal(4, M.tutorial.curr_tut);
		Assert.Equal(4, Panel());
		Assert.False(M.Panel_choose_drivingmode.activeSelf);
		Lines("set tutorial curr_tut 0;main SaveGame");
		Play.Start();
		Assert.Equal(0, M.tutorial.curr_tut);
		Assert.Equal(0, Panel());
		Lines("set tutorial curr_tut 10;main SaveGame");
		Assert.Contains("unlockAchievement YOUR_ACHIEVEMENT_ID_1", Log(() => Play.Start()));
		Assert.Equal(9, M.tutorial.curr_tut);
		Assert.Equal(-1, Panel());
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void GraphicsTierSetsFogShadowsViewAndSky()
	{
		Play.New();
		// Values indexed by tier r: far clip plane, cull distance of layer 10 and sky scale; tier
		// 0 alone has no fog, no sun shadows and no car shadow.
		float[] view = { 205f, 225f, 235f }, far = { 150f, 170f, 170f }, sky = { 185f, 205f, 215f };
		for (int r = 0; r < 3; r++)
		{
			// Preferences are cleared each round and the tier set before Play.Start, since
			// Play.New would clear the tier again.
			PlayerPrefs.DeleteAll();
			Lines("level SetDeviceRange " + r);
			Play.Start();
			Lines("wait 2.1");
			Camera cam = M.main_camera.GetComponent<Camera>();
			Assert.Equal(r > 0, RenderSettings.fog);
			Assert.Equal(r > 0 ? LightShadows.Hard : LightShadows.None, M.sun_light.shadows);
			Assert.Equal(view[r], cam.farClipPlane);
			Assert.Equal(far[r], cam.layerCullDistances[10]);
			Assert.Equal(sky[r], M.sky_transform.localScale.x);
			Assert.Equal(r > 0, Object.FindObjectOfType<AI_Car>().shadow != null);
		}
		Assert.Empty(Host.Errors);
	}
}
