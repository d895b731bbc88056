/*
 * Runs one farming session. Awake loads the map prefab for Level.GetMap() and spawns every owned
 * vehicle and machine, either at fixed spawn points on a first start or at the saved transforms
 * otherwise; it then adds one AI_Traffic component per map waypoint, each aimed at the driven
 * vehicle. OnEnable builds the minimap and its icons and shows either the driving-mode popup or
 * the tutorial. LateUpdate then redraws the dashboard every frame from
 * vehicles[curr_driving_vehicle], so that index must stay inside the vehicles list. UI buttons
 * call the public methods, which change money, the driven vehicle and the message panels. SaveGame
 * writes the session back through Level's setters, keyed by each object's main_id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// This same instance is handed as `main` to the map, every farm, vehicle, vehicle controller,
/// machine and traffic script, so they can call back into it.
/// </summary>
public class MainGameplay : MonoBehaviour 
{
	public PauseMenu pause_menu;
	public Animals animals;

	[HideInInspector]
	public Map map;
	public Tutorial tutorial;
	public LineRenderer line_renderer;

	private GameObject grau_mic;
	private GameObject grau_mare;

	public CameraController main_camera;
	public BasicPainting basic_painting;
	public Transform sky_transform;
	public TOD_Sky sky_script;
	public TOD_Weather weather_script;
	public Light sun_light;

	/// <summary>
	/// Static, so it is shared by every instance. Update toggles it and Pause sets it; Rescue reads
	/// it to pick which panel reports a lack of money.
	/// </summary>
	static public bool paused = false;

	/// <summary>
	/// One entry per map waypoint. SwitchActiveVehicle points the truck field of each one at the
	/// newly driven vehicle.
	/// </summary>
	private AI_Traffic[] traffic_scripts;
	[HideInInspector]
	public bool go;

	[HideInInspector]
	public int money = 20000;

	[HideInInspector]
	public int curr_driving_vehicle;
	/// <summary>
	/// vehicles holds the Vehicle components of drivable ids, and machineries holds the Trailer
	/// components of the other ids; both grow in spawn order.
	/// </summary>
	public List<Vehicle> vehicles;
	public List<Trailer> machineries;

	[HideInInspector]
	public Farm[] farms = null;

	// time of day
	public float currentTime;

	// Canvas elements
	public GameObject Panel_Dashboard;
	public GameObject Panel_Left;
	public GameObject Panel_Right;
	public GameObject Panel_Pause;
	public GameObject Panel_choose_drivingmode;
	public GameObject Panel_Saving;

	public GameObject msg_plow;
	public GameObject msg_seed;
	public GameObject msg_cut;
	public GameObject msg_no_head;
	public GameObject msg_wrong_head;
	public GameObject msg_choose_seed;
	public GameObject msg_growing;
	public GameObject msg_refill;
	public GameObject msg_not_enough;
	public GameObject msg_sell_harvest;
	public GameObject msg_animals;
	public GameObject msg_purchase_field;
	public GameObject msg_out_of_fuel;
	public GameObject msg_harvest;
	public GameObject msg_sold_harvest;

	public AudioSource ding;

	public GameObject btn_auto_save;

	public GameObject btn_work;
	public GameObject btn_autodrive;
	public GameObject btn_detach;
	public GameObject sprite_work_plowing;
	public GameObject sprite_work_seeding;
	public GameObject sprite_work_harvest;
	public GameObject sprite_work_unload;
	public GameObject sprite_work_ledon;
	public GameObject sprite_work_ledoff;
	public GameObject sprite_autodrive_ledon;
	public GameObject sprite_autodrive_ledoff;

	public GameObject btn_steer_left;
	public GameObject btn_steer_right;
	public TouchSteeringWheel steering_wheel;

	public GameObject gear_drive;
	public GameObject gear_reverse;

	public GameObject sprite_lights_off;
	public GameObject sprite_low_beam;
	public GameObject sprite_high_beam;

	public UILabel val_speed;
	public UIProgressBar fuel_bar;
	public UILabel val_money;
	public UILabel val_progress;
	public UIWidget transition;
	public UILabel val_total_fuel_cost;

	/// <summary>
	/// Set in OnEnable so that the next LateUpdate starts the fade-out coroutine once and then
	/// clears it.
	/// </summary>
	private bool fade_to_transparent;

	// MINIMAP
	public Transform Minimap_camera;
	public Transform Minimap_parent;
	/// <summary>
	/// Counts icons added by AddVehicleToMinimap and is used as the index of the icon just added to
	/// minimap.vehicles. It matches that list only while every entry in it came through that
	/// method.
	/// </summary>
	private int minimap_veh_count;
	
	[HideInInspector]
	public Minimap minimap;
	/// <summary>
	/// 0 means the small minimap that follows the driven vehicle; 1 means the big minimap centred
	/// on the whole map. MinimapZoom switches between them.
	/// </summary>
	int minimap_zoom;

	public GameObject minimap_small;
	public GameObject minimap_big;
	public GameObject minimap_tractor;
	public GameObject minimap_combine;
	public GameObject minimap_capcombina0;
	public GameObject minimap_capcombina1;
	public GameObject minimap_plow;
	public GameObject minimap_seed;
	public GameObject minimap_remorca;

	public RenderTexture minimap_small_texture;
	public RenderTexture minimap_big_texture;

	public AudioSource farm_ambient_sound;

	private int new_spawn_vehicles_count;
	/// <summary>
	/// The Time.time of OnEnable. One second later LateUpdate releases the spawn constraints and
	/// the handbrake.
	/// </summary>
	private float initial_last_update;

	private bool doneOnce;
	private bool disable_fog;

	/// <summary>
	/// Computed by Fuel and charged by Refill, so Fuel must run before Refill for the price to
	/// match the tank shown.
	/// </summary>
	private int fuel_cost;

	private float playtime_last_update;
	/// <summary>
	/// Whole seconds played since the last save. SaveGame adds it to the stored total.
	/// </summary>
	private int playtime_seconds;

	/// <summary>
	/// LateUpdate shows the save button 300 seconds after this time; SaveGame resets it.
	/// </summary>
	private float last_update_autosave;

	/// <summary>
	/// Lets LateUpdate skip re-enabling the combine unload points every frame once they are on.
	/// </summary>
	private bool blue_points_active;
	private bool doneOnce_buttonsactivation;

	// Use this for initialization
	void Awake () 
	{
		// The stored money replaces the field's default before anything can spend it.
		money = Level.GetMoney();

		// HARTA !!!
		GameObject map_temp = (GameObject) Instantiate (
			Resources.Load("Maps/map" + Level.GetMap()),
			Vector3.zero,
			Quaternion.identity
			);
		// The prefab path is built from the map index: map 1 loads "Maps/map1". The cast relies on
		// Instantiate returning a GameObject for that prefab.
		map = map_temp.GetComponent<Map>();
		map.main = this;
		farms = map.farms;
		// Each farm gets the back-reference before any vehicle spawns, so farm code can reach this
		// object from the first frame.
		for(int i=0; i<farms.Length; i++)
		{
			farms[i].main = this;
		}
		// Culling, fog, sky size and shadows are set for the device tier before vehicles and
		// traffic appear.
		DeviceRange();

		// A first start places vehicles at fixed spawn points. Any later start rebuilds them from
		// the saved positions, rotations, fuel and combine state.
		if(Level.GetFirstStart() == 0)
		{
			int veh_count = 0;
			int mach_count = 0;
			curr_driving_vehicle = 0;

			// Catalog ids 0 to 18 are checked here. Ids below 8 go into vehicles and the rest into
			// machineries, in increasing id order.
			for(int i=0; i<19; i++)
			{
				if(Level.GetOwnedVehicle(i) == 1)
				{
					if(i < 8)
					{
						int tractor_spawn = 0;
						// Id 0 uses spawn point 0, and every other drivable id (1 to 7) shares
						// spawn point 1.
						if(i == 0)
							tractor_spawn = 0;
						else
							tractor_spawn = 1;

						GameObject temp_veh = (GameObject) Instantiate (
							Resources.Load("Vehicles/" + GetVehicleByID(i)),
							map.spawnpoints_by_id[tractor_spawn].transform.position,
							map.spawnpoints_by_id[tractor_spawn].transform.rotation
							);
						vehicles.Add(temp_veh.GetComponent<Vehicle>());
						vehicles[veh_count].main = this;
						vehicles[veh_count].vController.main = this;
						// Handbrake on, no gas and forward gear keep the spawned vehicle still.
						// The frozen X/Z rotation and Y position stop it tipping or dropping until
						// LateUpdate clears the constraints one second after OnEnable.
						vehicles[veh_count].vController.handbrakeValue = 1;
						vehicles[veh_count].vController.gas = 0;
						vehicles[veh_count].vController.GearForward();
						// runtime_id equals the vehicle's index in the vehicles list.
						vehicles[veh_count].runtime_id = veh_count;
						vehicles[veh_count].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
						veh_count++;
					}
					else
					{
						int spawn_same_as_trailer = 0;

						// Machines spawn at the point picked by catalog id: 8 uses point 2, 18
						// point 3, 10 point 4, 13 point 5 and 16 point 6. Any other id falls back
						// to point 0.
						switch(i)
						{
						case 8:
							spawn_same_as_trailer = 2;
							break;
						case 18:
							spawn_same_as_trailer = 3;
							break;
						case 10:
							spawn_same_as_trailer = 4;
							break;
						case 13:
							spawn_same_as_trailer = 5;
							break;
						case 16:
							spawn_same_as_trailer = 6;
							break;
						default:
							spawn_same_as_trailer = 0;
							break;
						}
						GameObject temp_veh = (GameObject) Instantiate (
							Resources.Load("Vehicles/" + GetVehicleByID(i)),
							map.spawnpoints_by_id[spawn_same_as_trailer].transform.position,
							map.spawnpoints_by_id[spawn_same_as_trailer].transform.rotation
							);
						machineries.Add(temp_veh.GetComponent<Trailer>());
						machineries[mach_count].main = this;
						mach_count++;
					}
				}

			}
		}
		else
		{
			int veh_temp_count = 0;
			for(int i=0; i<8; i++)
			{
				if(Level.GetOwnedVehicle(i) == 1)
				{
					veh_temp_count++;
				}
			}
			int mach_temp_count = 0;
			for(int i=8; i<19; i++)
			{
				if(Level.GetOwnedVehicle(i) == 1)
				{
					mach_temp_count++;
				}
			}

			int veh_count = 0;
			int mach_count = 0;
			// The stored value is the driven vehicle's position among owned drivable ids in
			// increasing order, which matches the order in which the loop below fills vehicles.
			curr_driving_vehicle = Level.GetLastDrivingVehicle();

			// Ids 0 to 20 are read on a resume. Ids below 8 and id 20 become vehicles, and ids 8
			// to 19 become machineries.
			for(int i=0; i<=20; i++) 
			{
				if(Level.GetOwnedVehicle(i) == 1)
				{
					if(i < 8 || i >=20)
					{
						GameObject temp_veh = (GameObject) Instantiate (
							Resources.Load("Vehicles/" + GetVehicleByID(i)),
							new Vector3(
								Level.GetVehiclePosX(i),
								Level.GetVehiclePosY(i),
								Level.GetVehiclePosZ(i)
							),
							Quaternion.Euler(new Vector3(
								Level.GetVehicleRotX(i),
								Level.GetVehicleRotY(i),
								Level.GetVehicleRotZ(i)
								))
							);
						vehicles.Add(temp_veh.GetComponent<Vehicle>());
						vehicles[veh_count].main = this;
						vehicles[veh_count].vController.main = this;
						vehicles[veh_count].vController.handbrakeValue = 1;
						vehicles[veh_count].vController.gas = 0;
						vehicles[veh_count].vController.GearForward();

						vehicles[veh_count].runtime_id = veh_count;
						vehicles[veh_count].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
						// Fuel is restored for every vehicle. Harvest type and progress are
						// restored only for combines, where tractor_or_combine is 1.
						vehicles[veh_count].current_fuel_left = Level.GetVehicleFuel(i);

						if(vehicles[veh_count].tractor_or_combine == 1)
						{
							vehicles[veh_count].harvested_plant_type = Level.GetPlantCombine(i);
							vehicles[veh_count].combine_harvest_progress = Level.GetProgressCombine(i);
						}
						veh_count++;
					}
					else
					{
						GameObject temp_veh = (GameObject) Instantiate (
							Resources.Load("Vehicles/" + GetVehicleByID(i)),
							new Vector3(
								Level.GetVehiclePosX(i),
								Level.GetVehiclePosY(i),
								Level.GetVehiclePosZ(i)
								),
							Quaternion.Euler(new Vector3(
								Level.GetVehicleRotX(i),
								Level.GetVehicleRotY(i),
								Level.GetVehicleRotZ(i)
								))
							);
						machineries.Add(temp_veh.GetComponent<Trailer>());
						machineries[mach_count].main = this;
						mach_count++;
					}
				}
			}
		}

		// TRAFIC
		traffic_scripts = new AI_Traffic[map.waypoints.Length];
		for(int i=0; i < map.waypoints.Length;i++)
		{
			bool lights_on = false;
			if(Level.free_ride == 0)
				lights_on = false;
			traffic_scripts[i] = gameObject.AddComponent<AI_Traffic>();
			traffic_scripts[i].main = this;
			traffic_scripts[i].Go(map.waypoints[i].gameObject,vehicles[curr_driving_vehicle].gameObject, 
			                      150,250, map.waypoints[i].closed,map.waypoints[i].Highway,map.waypoints[i].max_cars,false,lights_on);
		}

		// CAMERA
		sky_script.Cycle.Hour = Level.GetCurrentTime();

		main_camera.main = this;
		// This reads vehicles[curr_driving_vehicle]; if no drivable vehicle is owned, vehicles is
		// empty and this index throws.
		main_camera.veh_cameras = vehicles[curr_driving_vehicle].cameras; 

		go = true;
		// The overlay starts visible and is faded out by LateUpdate.
		transition.gameObject.SetActive(true);
	}

	void OnEnable()
	{
		// A scene entered while paused would otherwise keep the world frozen.
		Time.timeScale = 1;
		steering_wheel.visible = false;
		SetGUISteering();
		// The work, autodrive and detach buttons stay hidden until LateUpdate's first call to
		// SetGUIButtons.
		btn_work.SetActive(false);
		btn_autodrive.SetActive(false);
		btn_detach.SetActive(false);

		// MINIMAP
		GameObject minimap_temp = (GameObject) Instantiate (
			Resources.Load("Minimaps/map_" + Level.GetMap()),
			Vector3.zero,
			Quaternion.identity
			);
		minimap = minimap_temp.GetComponent<Minimap>();
		minimap.transform.parent = Minimap_parent;
		// Vehicle icons are added before machine icons. Both follow list order, because
		// minimap_veh_count indexes them as they are added.
		for(int i=0; i<vehicles.Count; i++)
		{
			AddVehicleToMinimap(i, 0);
		}
		for(int i=0; i<machineries.Count; i++)
		{
			AddVehicleToMinimap(i, 1);
		}

		// The loop index is used both as the minimap farm index and as the farm key for
		// Level.GetOwnedFarm.
		for(int i=0; i<minimap.minimap_farms.Length; i++)
		{
			if(Level.GetOwnedFarm(i) == 1)
			{
				minimap.minimap_farms[i].Unlock();
			}
		}


		minimap.Zoom(0);

		// Awake has already read GetFirstStart as 0, so setting it to 1 here sends every later
		// load down the resume path. Main panels stay hidden until DrivingModeSet.
		if(Level.GetFirstStart() == 0)
		{
			HideMainPanels(false);
			Panel_choose_drivingmode.SetActive(true);
			Level.SetFirstStart(1);
			Level.SetNewGame(1);
		}
		else
		{
			// SaveGame stores curr_tut minus one, so a resumed tutorial sits one step back before
			// ShowNext runs. From stored step 9 on, no tutorial step is shown.
			tutorial.curr_tut = Level.GetLastTutorial();
			if(Level.GetLastTutorial() < 9)
			{
				tutorial.ShowNext();
			}
			else
			{
				PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_1", true);
			}
		}

		BluePointsCombine(false);
		InputController.RestartPressed();
		// Starts the one-second timer that LateUpdate uses to release physics and the handbrake.
		initial_last_update = Time.time;
		fade_to_transparent = true;
		go = true;
	}

	void Start ()
	{
		// ADMOB
		if(Level.GetRemoveAds() == 0)
		{
			AdMobAndroid.createBanner("YOUR_ADMOB_AD_UNIT_ID", AdMobAndroidAd.phone320x50, AdMobAdPlacement.TopCenter);


			AppTrackerAndroid.loadModuleToCache("inapp");
			AppTrackerAndroid.onMediaFinishedEvent += onMediaFinished;
		}
	}

	public void ShowFullScreenAd(bool video)
	{
		// showads is set to 1 just before it is tested, so loadModule runs every time ads are not
		// removed, and showads ends at 0.
		Level.showads = 1;
		if(Level.GetRemoveAds() == 0)
		{
			if(Level.showads == 1)
			{
				AppTrackerAndroid.loadModule("inapp");
			}
			AppTrackerAndroid.loadModuleToCache("inapp");


			Level.showads = 0;
			
		}
	}

	/// <summary>
	/// A completed view credits 1000 to the current money. The stored money is updated first and
	/// the field is copied from it, so the two stay equal.
	/// </summary>
	void onMediaFinished(bool viewCompleted)
	{
		if(viewCompleted == true)
		{
			Level.SetMoney(money+1000);
			money = Level.GetMoney();
		}
	}

	void LateUpdate()
	{
		if(go)
		{
			// The buttons are set on the first active frame, after all vehicles and the driven
			// index exist.
			if(!doneOnce_buttonsactivation)
			{
				SetGUIButtons();
				doneOnce_buttonsactivation = true;
			}


			// The cast truncates, so a speed of 37.8 displays as "37".
			int n = (int)vehicles[curr_driving_vehicle].vController.vehicleSpeed;
			val_speed.text = n.ToString();



			if(vehicles[curr_driving_vehicle].fuel_percent != 0f)
			{
				fuel_bar.value = vehicles[curr_driving_vehicle].fuel_percent;
			}
			else
			{
				fuel_bar.value = 0f;
			}
			// The "#,###" format groups thousands: 20000 shows as "20,000", and a value of 0
			// prints as an empty string.
			val_money.text = money.ToString("#,###");
			if(fade_to_transparent == true)
			{
					// The fade runs for 2.5 seconds from the overlay's current alpha to 0.
					StartCoroutine(FadeOuter(transition,2.5f));
					fade_to_transparent = false;
			}

			if(transition.gameObject.activeSelf)
			{
				// The overlay is disabled once alpha reaches 0.1; starting from alpha 1, that is
				// 2.25 seconds into the 2.5-second fade.
				if(transition.color.a <= 0.1f)
				{
					transition.gameObject.SetActive(false);
				}
			}


			// One second after OnEnable, sound is restored, the driven vehicle's handbrake is
			// released, and every vehicle loses its spawn constraints with its velocity reset to
			// zero. Machines are not touched here.
			if(Time.time - initial_last_update > 1.0f && !doneOnce)
			{
				doneOnce = true;
				AudioListener.volume = 1;
				vehicles[curr_driving_vehicle].vController.handbrakeValue = 0;
				for(int i=0; i<vehicles.Count; i++)
				{
					vehicles[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
					vehicles[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
				}
			}

			// Time.time is scaled time, so seconds spent paused with timeScale 0 add nothing to
			// playtime_seconds or to the autosave timer below.
			if(Time.time - playtime_last_update > 1.0f)
			{
				playtime_seconds++;
				playtime_last_update = Time.time;
			}

			// pozitionarea minimapei
			if(minimap_zoom == 0)
				Minimap_camera.position = new Vector3(vehicles[curr_driving_vehicle].transform.position.x, Minimap_camera.position.y, vehicles[curr_driving_vehicle].transform.position.z); 
			else
			{
				if(Level.GetMap() == 0)
				{
					Minimap_camera.position = new Vector3(512 , Minimap_camera.position.y, 512);
				}
				else
				{
					Minimap_camera.position = new Vector3(765, Minimap_camera.position.y, 765);
				}
			}

			if(map.is_tutorial_active)
			{
				// During the tutorial, a line at height 100.5 joins the driven vehicle to the
				// current tutorial trigger.
				line_renderer.SetPosition(0,new Vector3(vehicles[curr_driving_vehicle].gameObject.transform.position.x,100.5f,vehicles[curr_driving_vehicle].gameObject.transform.position.z));
				line_renderer.SetPosition(1,new Vector3(map.tutorial_triggers[map.last_tut].transform.position.x,100.5f,map.tutorial_triggers[map.last_tut].transform.position.z));
			}


			// After 300 scaled seconds this only offers the save button; the save itself happens
			// in SaveGame.
			if(Time.time - last_update_autosave > 300)
			{
				btn_auto_save.SetActive(true);
				last_update_autosave = Time.time;
			}

			// The ambient sound stops for hours above 0 and below 7, and for hours above 19. It
			// plays otherwise: hour 6.5 stops it, hour 12 plays it, hour 19.5 stops it, and
			// exactly 0 plays it.
			if(sky_script.Cycle.Hour>0.0f && sky_script.Cycle.Hour<7.0f)
			{
				if(farm_ambient_sound.isPlaying)
				{
					farm_ambient_sound.Stop();
				}
			}
			else
			{
				if(sky_script.Cycle.Hour>19.0f)
				{
					if(farm_ambient_sound.isPlaying)
					{
						farm_ambient_sound.Stop();
					}
				}
				else
				{
					if(!farm_ambient_sound.isPlaying)
					{
						farm_ambient_sound.Play();
					}
				}
			}

			// TUTORIAL PROGRESS
			if(vehicles[curr_driving_vehicle].tractor_or_combine == 0)
			{
				if(vehicles[curr_driving_vehicle].trailer != null)
				{
					if(vehicles[curr_driving_vehicle].trailer.id == 3)
					{
						if(!val_progress.gameObject.activeSelf)
						{
							val_progress.gameObject.SetActive(true);
						}

						val_progress.text =( (int)(vehicles[curr_driving_vehicle].trailer.percent_loaded/vehicles[curr_driving_vehicle].trailer.trailer_load_capacity*100.0f) ).ToString() + " %";
					}
					else
					{
						if(vehicles[curr_driving_vehicle].working)
						{
							if(!val_progress.gameObject.activeSelf)
							{
								val_progress.gameObject.SetActive(true);
							}
							if(vehicles[curr_driving_vehicle].current_farm != -1)
							{
								val_progress.text = farms[vehicles[curr_driving_vehicle].current_farm].GetProgressBar().ToString() + " %";
							}

						}
						else
						{
							if(val_progress.gameObject.activeSelf)
							{
								val_progress.gameObject.SetActive(false);
							}
						}
					}
				}
				else
				{
					if(val_progress.gameObject.activeSelf)
					{
						val_progress.gameObject.SetActive(false);
					}
				}
			}
			else
			{
				if(!val_progress.gameObject.activeSelf)
				{
					val_progress.gameObject.SetActive(true);
				}
				// A combine always shows its harvest progress as a truncated percentage of
				// combine_capacity.
				int percent = (int)(vehicles[curr_driving_vehicle].combine_harvest_progress/vehicles[curr_driving_vehicle].combine_capacity*100.0f);
				val_progress.text = percent.ToString() + " %";
				
			}

			// Unload points are shown only while a tractor pulls trailer id 3. blue_points_active
			// stops them being re-enabled every frame, but the off branches run every frame.
			if(vehicles[curr_driving_vehicle].tractor_or_combine == 0)
			{
				if(vehicles[curr_driving_vehicle].trailer != null)
				{
					if(vehicles[curr_driving_vehicle].trailer.id == 3)
					{
						if(!blue_points_active)
						{
							BluePointsCombine(true);
						}
					}
					else
					{
						BluePointsCombine(false);
					}
				}
				else
				{
					BluePointsCombine(false);
				}
			}
			else
			{
				BluePointsCombine(false);
			}

			// The sky dome moves with the driven vehicle.
			sky_transform.position = vehicles[curr_driving_vehicle].gameObject.transform.position;
		}
	}

	public void SaveGame()
	{
		// Saving restarts the autosave timer and hides the button that offered it.
		last_update_autosave = Time.time;
		btn_auto_save.SetActive(false);

		for(int i=0; i<vehicles.Count; i++)
		{
			// Positions and rotations are stored under main_id, the catalog id that Awake reads
			// back on a resume.
			Level.SetVehiclePosX(vehicles[i].main_id,vehicles[i].transform.position.x);
			Level.SetVehiclePosY(vehicles[i].main_id,vehicles[i].transform.position.y);
			Level.SetVehiclePosZ(vehicles[i].main_id,vehicles[i].transform.position.z);

			Level.SetVehicleRotX(vehicles[i].main_id,vehicles[i].transform.eulerAngles.x);
			Level.SetVehicleRotY(vehicles[i].main_id,vehicles[i].transform.eulerAngles.y);
			Level.SetVehicleRotZ(vehicles[i].main_id,vehicles[i].transform.eulerAngles.z);

			// Fuel is stored as an int, so 37.9 litres are saved as 37.
			Level.SetVehicleFuel(vehicles[i].main_id,(int)vehicles[i].current_fuel_left);
		}

		for(int i=0; i<machineries.Count; i++)
		{
			Level.SetVehiclePosX(machineries[i].main_id,machineries[i].transform.position.x);
			Level.SetVehiclePosY(machineries[i].main_id,machineries[i].transform.position.y);
			Level.SetVehiclePosZ(machineries[i].main_id,machineries[i].transform.position.z);
			
			Level.SetVehicleRotX(machineries[i].main_id,machineries[i].transform.eulerAngles.x);
			Level.SetVehicleRotY(machineries[i].main_id,machineries[i].transform.eulerAngles.y);
			Level.SetVehicleRotZ(machineries[i].main_id,machineries[i].transform.eulerAngles.z);
		}

		Level.SetTotalTime(Level.GetTotalTime() + playtime_seconds);
		// Counted again from this save, so the next one adds only the time since.
		playtime_seconds = 0;
		Level.SetLastTutorial(tutorial.curr_tut-1);
		Level.SetMoney(money);
		// A resume rebuilds the list in id order: store the driven vehicle's place in that list.
		Level.SetLastDrivingVehicle(vehicles.FindAll(v => v.main_id < vehicles[curr_driving_vehicle].main_id).Count);
		Level.SetCurrentTime(sky_script.Cycle.Hour);
		Level.SetMilk(animals.milk);
		Level.SetEggs(animals.egs);
		Level.SetCheese(animals.cheese);

		for(int i=0; i<farms.Length; i++)
		{
			farms[i].SaveControlTexture();
			// The same grow_plants_time value is stored as both the small and the big plant
			// progress.
			Level.SetSmallPlantGrowProgress(farms[i].id,farms[i].grow_plants_time);
			Level.SetBigPlantGrowProgress(farms[i].id,farms[i].grow_plants_time);
			Level.SetFarmPaintedPixels(farms[i].id,farms[i].paintedPixels);

			// Cut plant data is written only for farms at level 4.
			if(Level.GetFarmLevel(farms[i].id) == 4)
			{
				Level.SetFarmTotCutPlants(farms[i].id,farms[i].tot_cu_plants);
				farms[i].SaveCutPlants();
			}
		}

		for(int i=0; i<vehicles.Count; i++)
		{
			// Combine harvest progress and trailer load are truncated to int when stored. Only
			// trailers with id 3 have their load saved.
			if(vehicles[i].tractor_or_combine == 1)
			{
				Level.SetPlantCombine(vehicles[i].main_id,vehicles[i].harvested_plant_type);
				Level.SetProgressCombine(vehicles[i].main_id,(int)vehicles[i].combine_harvest_progress);
			}
		}

		for(int i=0; i<machineries.Count; i++)
		{
			if(machineries[i].id == 3)
			{
				Level.SetPlantTrailer(machineries[i].main_id,machineries[i].plant_type);
				Level.SetProgressTrailer(machineries[i].main_id,(int)machineries[i].percent_loaded);
			}
		}
		Level.SetSavedOnce(1);
		Panel_Saving.SetActive(false);
	}


	void Update()
	{
		// The new value of paused is passed on, so each Escape press flips between paused and
		// running.
		if (Input.GetKeyDown (KeyCode.Escape))
		{
			Pause(paused = !paused);
		}
	}

	public void Pause (bool on)
	{
		paused = on;
		if (on)
		{
			// timeScale 0 freezes physics, coroutines that use deltaTime and every Time.time-based
			// timer in LateUpdate.
			Time.timeScale = 0;
			AudioListener.volume = 0.0f; // mute

			steering_wheel.visible = false;

			HideMainPanels(false);
			CloseMsgPanel();

			Panel_Pause.SetActive(true); 
			pause_menu.RefreshStats();
			pause_menu.SetPanel(3);
			tutorial.HidePause();
		}
		else
		{
			// Showing the panels already reapplies the steering controls; the extra SetGUISteering
			// call repeats that.
			HideMainPanels(true);
			SetGUISteering();

			Panel_Pause.SetActive(false);
			tutorial.ShowPause();
			Time.timeScale = 1;
			AudioListener.volume = 1f;
		}
	}

	/// <summary>
	/// Passing true shows the three main panels and reapplies the steering controls for the current
	/// driving mode; passing false only hides the panels.
	/// </summary>
	public void HideMainPanels(bool on)
	{
		Panel_Dashboard.SetActive(on);
		Panel_Left.SetActive(on);
		Panel_Right.SetActive(on);

		if(on)
		{
			SetGUISteering();
		}
	}

	public void SpawnVehicle(int v_id)
	{
		// Catalog ids 8 to 19 spawn as machines; all others, including 20 and up, spawn as
		// vehicles.
		int roata0_obj1_masinarie = 1;
		if(v_id>=8 && v_id<20)
		{
			roata0_obj1_masinarie = 1;
		}
		else
		{
			roata0_obj1_masinarie = 0;
		}

		if(roata0_obj1_masinarie == 0)
		{
			GameObject temp_veh = (GameObject) Instantiate (
				Resources.Load("Vehicles/" + GetVehicleByID(v_id)),
				map.spawnpoints_new_purchased[new_spawn_vehicles_count].transform.position,
				map.spawnpoints_new_purchased[new_spawn_vehicles_count].transform.rotation
				);
			vehicles.Add(temp_veh.GetComponent<Vehicle>());
			vehicles[vehicles.Count-1].main = this;
			vehicles[vehicles.Count-1].vController.main = this;
			// A bought vehicle gets the handbrake and forward gear but no rigidbody constraints,
			// unlike vehicles spawned in Awake.
			vehicles[vehicles.Count-1].vController.handbrakeValue = 1;
			vehicles[vehicles.Count-1].vController.GearForward();
			// As in Awake, runtime_id is the index in vehicles.
			vehicles[vehicles.Count-1].runtime_id = vehicles.Count-1;

			//MINIMAP
			AddVehicleToMinimap(vehicles.Count-1,0);
		}
		else
		{
			GameObject temp_veh = (GameObject) Instantiate (
				Resources.Load("Vehicles/" + GetVehicleByID(v_id)),
				map.spawnpoints_new_purchased[new_spawn_vehicles_count].transform.position,
				map.spawnpoints_new_purchased[new_spawn_vehicles_count].transform.rotation
				);
			machineries.Add(temp_veh.GetComponent<Trailer>());
			machineries[machineries.Count-1].main = this;

			//MINIMAP
			AddVehicleToMinimap(machineries.Count-1,1);
		}
		// Purchases cycle through the purchase spawn points: with three points the counter goes 0,
		// 1, 2, 0.
		new_spawn_vehicles_count = (new_spawn_vehicles_count+1)%map.spawnpoints_new_purchased.Length;

		// A bought vehicle is owned, so that a saved game brings it back.
		Level.SetOwnedVehicle(v_id, 1);
		PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_2", true);
	}

	/// <summary>
	/// v_id is an index into vehicles when vehicle_or_machinery is 0, and into machineries when it
	/// is 1; it is not a catalog id. The icon is picked by tractor_or_combine for vehicles or by
	/// trailer id 0 to 4 for machines, parented under the minimap and stored on the object.
	/// </summary>
	private void AddVehicleToMinimap(int v_id, int vehicle_or_machinery)
	{
		if(vehicle_or_machinery == 0)
		{
			if(vehicles[v_id].tractor_or_combine == 0)
			{
				// TRACTOR
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_tractor,
					new Vector3(0,106,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				vehicles[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
			else
			{
				// COMBINE
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_combine,
					new Vector3(0,107,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				vehicles[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
		}
		else
		{
			if(machineries[v_id].id == 0)
			{
				// CAP COMBINA
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_capcombina0,
					new Vector3(0,101,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				machineries[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
			else if(machineries[v_id].id == 1)
			{
				// PLUG
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_plow,
					new Vector3(0,102,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				machineries[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
			else if(machineries[v_id].id == 2)
			{
				// SEMANATOARE
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_seed,
					new Vector3(0,103,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				machineries[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
			else if(machineries[v_id].id == 3)
			{
				// REMORCA
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_remorca,
					new Vector3(0,104,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				machineries[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
			else if(machineries[v_id].id == 4)
			{
				// TOCATOARE
				GameObject minimap_icon_temp = (GameObject) Instantiate (
					minimap_capcombina1,
					new Vector3(0,105,0),
					Quaternion.identity
					);
				minimap.vehicles.Add(minimap_icon_temp.transform);
				minimap.vehicles[minimap_veh_count].parent = minimap.vehicles_parent;
				machineries[v_id].minimap_icon = minimap.vehicles[minimap_veh_count];
			}
		}
		minimap_veh_count++;
	}

	public void DrivingModeSet()
	{
		Level.SetSetDrivingPopup(1);
		Panel_choose_drivingmode.SetActive(false);
		// The new game hid the dashboard for the popup; it comes back with the chosen steering.
		HideMainPanels(true);
		// Each vehicle's controller rereads the steering mode chosen in the popup.
		for (int i=0; i<vehicles.Count; i++)
		{
			vehicles[i].vController.RefreshSteeringMode();
		}

		// The tutorial starts from trigger 0 once the steering mode is set.
		tutorial.ShowTutorial();
		map.SetTutorialTrigger(0);
	}

	public void EnteredFarm(bool on)
	{
		// The work and autodrive buttons depend on the driven vehicle's entered_farm, so they are
		// recomputed here.
		SetGUIButtons();
	}

	/// <summary>
	/// Reads the driven vehicle's trailer, so it must only be called while one is attached, as
	/// SetGUIButtons ensures. Trailer ids 0 and 4 show the harvest sprite, 1 plowing and 2 seeding;
	/// any other id leaves the sprites as they were.
	/// </summary>
	private void SetWorkSprite()
	{
		if(vehicles[curr_driving_vehicle].trailer.id == 0 || vehicles[curr_driving_vehicle].trailer.id == 4)
		{
			sprite_work_harvest.SetActive(true);
			sprite_work_plowing.SetActive(false);
			sprite_work_seeding.SetActive(false);
			sprite_work_unload.SetActive(false);
		}
		else if(vehicles[curr_driving_vehicle].trailer.id == 1)
		{
			sprite_work_harvest.SetActive(false);
			sprite_work_plowing.SetActive(true);
			sprite_work_seeding.SetActive(false);
			sprite_work_unload.SetActive(false);
		}
		else if(vehicles[curr_driving_vehicle].trailer.id == 2)
		{
			sprite_work_harvest.SetActive(false);
			sprite_work_plowing.SetActive(false);
			sprite_work_seeding.SetActive(true);
			sprite_work_unload.SetActive(false);
		}

	}

	public void SetFarmWarning()
	{
		// current_farm must be a valid farm index here. Farm level 1 shows the plow message, 2 or
		// 3 the seed message, 4 the harvest message, and 5 or 0 the cut message.
		CloseMsgPanel();

		if(Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 1)
		{
			msg_plow.SetActive(true);
		}
		else if(Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 2 || Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 3)
		{
			msg_seed.SetActive(true);
		}
		else if(Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 4)
		{
			msg_harvest.SetActive(true);
		}
		else if(Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 5 || Level.GetFarmLevel(farms[vehicles[curr_driving_vehicle].current_farm].id) == 0)
		{
			msg_cut.SetActive(true);
		}
	}

	public void AutoGearSwitch()
	{
		// A gear below 1 switches to forward with the rear lights off. Any higher gear switches to
		// reverse with the rear lights on.
		if(vehicles[curr_driving_vehicle].vController.drivetrain.gear < 1)
		{
			gear_drive.gameObject.SetActive(true);
			gear_reverse.gameObject.SetActive(false);
			vehicles[curr_driving_vehicle].vController.GearForward();
			vehicles[curr_driving_vehicle].RearLights(false);
		}
		else
		{
			gear_drive.gameObject.SetActive(false);
			gear_reverse.gameObject.SetActive(true);
			vehicles[curr_driving_vehicle].vController.GearReverse();
			vehicles[curr_driving_vehicle].RearLights(true);
		}
	}

	public void HeadlightsPhase(int p)
	{
		// Phases 0, 1 and 2 show the off, low and high beam sprites. Any other value leaves the
		// sprites unchanged.
		if(p==0)
		{
			sprite_lights_off.SetActive(true);
			sprite_low_beam.SetActive(false);
			sprite_high_beam.SetActive(false);
		}
		else if(p==1)
		{
			sprite_lights_off.SetActive(false);
			sprite_low_beam.SetActive(true);
			sprite_high_beam.SetActive(false);
		}
		else if(p==2)
		{
			sprite_lights_off.SetActive(false);
			sprite_low_beam.SetActive(false);
			sprite_high_beam.SetActive(true);
		}
	}

	private void SetGUISteering()
	{
		// Driving mode 0 hides every steering control, 1 shows the left and right buttons, and 2
		// shows the wheel. Any other mode leaves the controls as they were.
		if(Level.GetDrivingMode() == 0)
		{
			// TILT
			btn_steer_left.SetActive(false);
			btn_steer_right.SetActive(false);
			steering_wheel.visible = false;
			steering_wheel.enabled = false;
		}
		else if(Level.GetDrivingMode() == 1)
		{
			// BUTTONS
			btn_steer_left.SetActive(true);
			btn_steer_right.SetActive(true);
			steering_wheel.visible = false;
			steering_wheel.enabled = false;
		}
		else if(Level.GetDrivingMode() == 2)
		{
			// WHEEL
			steering_wheel.enabled  = true;
			btn_steer_left.SetActive(false);
			btn_steer_right.SetActive(false);
			steering_wheel.visible = true;
		}
	}

	public void Fuel()
	{
		// The price is 0.3 per missing fuel unit, truncated: a capacity of 100 with 40 left costs
		// 18.
		fuel_cost = (int)((vehicles[curr_driving_vehicle].fuel_tank_capacity - vehicles[curr_driving_vehicle].current_fuel_left)*0.3f);
		val_total_fuel_cost.text = fuel_cost.ToString() + " $";
		CloseMsgPanel();
		msg_refill.SetActive(true);
	}

	public void Refill()
	{
		// If money is short, nothing is charged and the tank stays as it is.
		if(money>=fuel_cost)
		{
			money -= fuel_cost;
			vehicles[curr_driving_vehicle].current_fuel_left = vehicles[curr_driving_vehicle].fuel_tank_capacity;
			CloseMsgPanel();
			ding.Play();
			ShowFullScreenAd(true);
		}
		else
		{
			CloseMsgPanel();
			msg_not_enough.SetActive(true);
		}
	}

	public void MinimapZoom()
	{
		if(minimap_zoom == 0)
		{
			// The big view renders into the big texture over hidden main panels. Its size is 505
			// on map 0 and 650 on map 1; other maps keep the current size.
			Minimap_camera.GetComponent<Camera>().targetTexture = minimap_big_texture;
			minimap_zoom = 1;
			minimap_big.SetActive(true);
			HideMainPanels(false);
			minimap.Zoom(1);
			if(Level.GetMap() == 0)
			{
				Minimap_camera.GetComponent<Camera>().orthographicSize = 505;
			}
			else if(Level.GetMap() == 1)
			{
				Minimap_camera.GetComponent<Camera>().orthographicSize = 650;
			}
		}

		else
		{
			Minimap_camera.GetComponent<Camera>().targetTexture = minimap_small_texture;
			minimap_zoom = 0;
			minimap_big.SetActive(false);
			HideMainPanels(true);
			minimap.Zoom(0);
			// The small view returns to size 85 and shows the main panels again.
			Minimap_camera.GetComponent<Camera>().orthographicSize = 85;
		}

	}

	public void CloseMsgPanel()
	{
		msg_plow.SetActive(false);
		msg_seed.SetActive(false);
		msg_cut.SetActive(false);
		msg_no_head.SetActive(false);
		msg_wrong_head.SetActive(false);
		msg_choose_seed.SetActive(false);
		msg_growing.SetActive(false);
		msg_refill.SetActive(false);
		msg_not_enough.SetActive(false);
		msg_sell_harvest.SetActive(false);
		// The animals message triggers an ad request only when it was actually showing as this
		// close happened.
		if(msg_animals.activeInHierarchy == true)
		{
			msg_animals.SetActive(false);
			ShowFullScreenAd(true);
		}
		msg_purchase_field.SetActive(false);
		msg_out_of_fuel.SetActive(false);
		msg_sold_harvest.SetActive(false);
		msg_harvest.SetActive(false);
	}

	public void SwitchActiveVehicle()
	{
		// A vehicle left on autodrive keeps its handbrake off so it can continue. Every left
		// vehicle loses its gas.
		if(vehicles[curr_driving_vehicle].auto_driving == false)
		{
			vehicles[curr_driving_vehicle].vController.handbrakeValue = 1;
		}
		vehicles[curr_driving_vehicle].vController.gas = 0;
		// The index cycles through vehicles: with 3 vehicles, index 2 goes back to 0.
		curr_driving_vehicle = (curr_driving_vehicle+1)%vehicles.Count;
		main_camera.VehicleSwitch(vehicles[curr_driving_vehicle].cameras);
		vehicles[curr_driving_vehicle].vController.handbrakeValue = 0;

		if(vehicles[curr_driving_vehicle].trailer!=null)
		{
			main_camera.ZoomTrailer(true);
		}
		else
		{
			main_camera.ZoomTrailer(false);
		}

		// Traffic now follows the newly driven vehicle.
		for(int i=0; i < traffic_scripts.Length;i++)
		{
			traffic_scripts[i].truck = vehicles[curr_driving_vehicle].gameObject;
		}

		// TUTORIAL - SCHIMBA VEHICULU
		if(tutorial.curr_tut == 4 && curr_driving_vehicle == 1)
		{
			tutorial.ShowNext();
			map.SetTutorialTrigger(3);
		}
		SetGUIButtons();
	}

	/// <summary>
	/// Rebuilds the dashboard from the driven vehicle's state. The detach button shows whenever a
	/// trailer is attached. Work and autodrive show only for a non-id-3 trailer on a farm. The
	/// gear, headlight and status LED sprites follow the vehicle's current values.
	/// </summary>
	public void SetGUIButtons()
	{
		//REMORCA ATASATǍ?
		if(vehicles[curr_driving_vehicle].trailer != null)
		{
			//DACǍ DA => AFIÞEAZǍ DETÞAÞARE
			btn_detach.SetActive(true);

			if(vehicles[curr_driving_vehicle].trailer.id == 3) //remorcǍ
			{
				btn_work.SetActive(false);
				btn_autodrive.SetActive(false);
			}
			else
			{
				if(vehicles[curr_driving_vehicle].entered_farm)
				{
					btn_work.SetActive(true);
					btn_autodrive.SetActive(true);
					SetWorkSprite();
				}
				else
				{
					btn_work.SetActive(false);
					btn_autodrive.SetActive(false);
				}
				//status LED-uri
				
				if(vehicles[curr_driving_vehicle].working)
				{
					sprite_work_ledon.SetActive(true);
					sprite_work_ledoff.SetActive(false);
				}
				else
				{
					sprite_work_ledon.SetActive(false);
					sprite_work_ledoff.SetActive(true);
				}
				
				if(vehicles[curr_driving_vehicle].auto_driving)
				{
					sprite_autodrive_ledon.SetActive(true);
					sprite_autodrive_ledoff.SetActive(false);
				}
				else
				{
					sprite_autodrive_ledon.SetActive(false);
					sprite_autodrive_ledoff.SetActive(true);
				}
			}
		}
		else
		{
			btn_work.SetActive(false);
			btn_autodrive.SetActive(false);
			btn_detach.SetActive(false);
		}

		//COMUTATOR FATA/SPATE
		if(vehicles[curr_driving_vehicle].vController.drivetrain.gear == 0)
		{
			gear_drive.gameObject.SetActive(false);
			gear_reverse.gameObject.SetActive(true);
		}
		else
		{
			gear_drive.gameObject.SetActive(true);
			gear_reverse.gameObject.SetActive(false);
		}

		//FAZE FARURI
		if(vehicles[curr_driving_vehicle].headlight_phase == 0)
		{
			sprite_lights_off.SetActive(true);
			sprite_low_beam.SetActive(false);
			sprite_high_beam.SetActive(false);
		}
		else if(vehicles[curr_driving_vehicle].headlight_phase == 1)
		{
			sprite_lights_off.SetActive(false);
			sprite_low_beam.SetActive(true);
			sprite_high_beam.SetActive(false);
		}
		else if(vehicles[curr_driving_vehicle].headlight_phase == 2)
		{
			sprite_lights_off.SetActive(false);
			sprite_low_beam.SetActive(false);
			sprite_high_beam.SetActive(true);
		}
	}
	
	public void PurchaseField()
	{
		// A field costs 50000. The driven vehicle's current_farm picks which farm becomes owned
		// and which minimap farm is unlocked.
		if(money>=50000)
		{
			CloseMsgPanel();
			money = money - 50000;
			Level.SetOwnedFarm(vehicles[curr_driving_vehicle].current_farm,1);
			minimap.minimap_farms[vehicles[curr_driving_vehicle].current_farm].Unlock();
			PlayGameServices.unlockAchievement ("YOUR_ACHIEVEMENT_ID_3", true);

			if(vehicles[curr_driving_vehicle].current_farm != -1)
			{
				// Marking the vehicle as inside the newly bought farm lets SetGUIButtons show the
				// work buttons at once.
				vehicles[curr_driving_vehicle].entered_farm = true;
			}
			SetGUIButtons();
		}
		else
		{
			CloseMsgPanel();
			msg_not_enough.SetActive(true);
		}
	}

	/// <summary>
	/// Raises alpha from 0 to 1 over the given seconds using deltaTime, then sets exactly 1. With
	/// timeScale 0, deltaTime is 0 and the fade does not advance.
	/// </summary>
	IEnumerator FadeIn( UIWidget w, float durationInSeconds)
	{
		float currentTime = 0.0f;

		while(currentTime < durationInSeconds)
		{
			w.alpha = Mathf.Lerp(0.0f,1.0f, currentTime/durationInSeconds);
			
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		w.alpha = 1;
	}

	/// <summary>
	/// Fades from the widget's alpha at the start, not from 1, and ends at exactly 0 even if the
	/// last frame stopped short.
	/// </summary>
	IEnumerator FadeOuter( UIWidget w, float durationInSeconds)
	{
		float startA = w.alpha;
		float currentTime = 0.0f;
		
		while(currentTime < durationInSeconds)
		{
			w.alpha = Mathf.Lerp(startA,0.0f, currentTime/durationInSeconds);
			
			currentTime += Time.deltaTime;
			yield return null;
		}
		
		w.alpha = 0.0f;
	}

	/// <summary>
	/// Maps a catalog id to a prefab name under "Vehicles/": ids 0 to 4 are tractors, 6 gives
	/// "combina1", 11 gives "plug1", 17 gives "remorca1" and 21 gives "truck1". A negative id falls
	/// into the first branch, so -1 gives "tractor-1".
	/// </summary>
	public string GetVehicleByID(int id)
	{
		string vehicle_name = string.Empty;
		if(id < 5)
		{
			vehicle_name = "tractor" + id.ToString();
		}
		else if(id >=5 && id < 8)
		{
			vehicle_name = "combina" + (id-5).ToString();
		}
		else if(id >=8 && id < 10)
		{
			vehicle_name = "cap_combina_grau" + (id-8).ToString();
		}
		else if(id >=10 && id < 13)
		{
			vehicle_name = "plug" + (id-10).ToString();
		}
		else if(id >=13 && id < 16)
		{
			vehicle_name = "semanatoare" + (id-13).ToString();
		}
		else if(id >=16 && id < 18)
		{
			vehicle_name = "remorca" + (id-16).ToString();
		}
		else if(id >=18 && id < 20)
		{
			vehicle_name = "cap_combina_porumb" + (id-18).ToString();
		}
		else if(id >=20)
		{
			vehicle_name = "truck" + (id-20).ToString();
		}
		return vehicle_name;
	}

	public void SetSeederSeedType(int s)
	{
		if(vehicles[curr_driving_vehicle].trailer != null)
		{
			// The seed type is set only on a seeder, trailer id 2. The message panels close in
			// every case.
			if(vehicles[curr_driving_vehicle].trailer.id == 2)
			{
				vehicles[curr_driving_vehicle].trailer.semanatoare_tip_seed = s;
			}
		}
		CloseMsgPanel();
	}

	public void Rescue()
	{
		// A rescue costs 500, and the vehicle comes back with a full tank.
		if(money>=500)
		{
			money -= 500;
			Transform rescue_point = GetRescuePoint();
			// Velocity is cleared and the body frozen while it is moved, then unfrozen, so it
			// lands at the rescue point without carrying its old motion.
			vehicles[curr_driving_vehicle].GetComponent<Rigidbody>().velocity = Vector3.zero;
			vehicles[curr_driving_vehicle].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
			vehicles[curr_driving_vehicle].transform.position = new Vector3(rescue_point.position.x,rescue_point.position.y,rescue_point.position.z);
			vehicles[curr_driving_vehicle].transform.eulerAngles = new Vector3(rescue_point.eulerAngles.x,rescue_point.eulerAngles.y,rescue_point.eulerAngles.z);
			vehicles[curr_driving_vehicle].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

			if(vehicles[curr_driving_vehicle].trailer!=null)
			{
				vehicles[curr_driving_vehicle].trailer.GetComponent<Rigidbody>().velocity = Vector3.zero;
				vehicles[curr_driving_vehicle].trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
				// The attach point is read after the vehicle has been moved. The trailer takes the
				// rescue point's rotation.
				vehicles[curr_driving_vehicle].trailer.transform.position = new Vector3(vehicles[curr_driving_vehicle].trailer_attach.transform.position.x,
				                                                                        vehicles[curr_driving_vehicle].trailer_attach.transform.position.y,
				                                                                        vehicles[curr_driving_vehicle].trailer_attach.transform.position.z);
				vehicles[curr_driving_vehicle].trailer.transform.eulerAngles = new Vector3(rescue_point.eulerAngles.x,rescue_point.eulerAngles.y,rescue_point.eulerAngles.z);
				vehicles[curr_driving_vehicle].trailer.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			}

			// An active autodrive is first handed to AutoDrive, then the flag is cleared. Controls
			// are zeroed and work is stopped.
			if(vehicles[curr_driving_vehicle].auto_driving)
			{
				vehicles[curr_driving_vehicle].AutoDrive();
			}
			vehicles[curr_driving_vehicle].auto_driving = false;
			vehicles[curr_driving_vehicle].vController.handbrakeValue = 0;
			vehicles[curr_driving_vehicle].vController.gas = 0;
			vehicles[curr_driving_vehicle].vController.brakeValue = 0;
			vehicles[curr_driving_vehicle].Work(false);
			vehicles[curr_driving_vehicle].current_fuel_left = vehicles[curr_driving_vehicle].fuel_tank_capacity;
			CloseMsgPanel();
		}
		else
		{
			// While paused the message panels are hidden, so the pause menu shows panel 2 instead.
			if(paused)
			{
				pause_menu.SetPanel(2);
			}
			else
			{
				CloseMsgPanel();
				msg_not_enough.SetActive(true);
			}
		}
	}

	private Transform GetRescuePoint()
	{
		Transform temp_transform = null;
		bool done = false;
		// Returns the first rescue point with no Vehicle-tagged collider nearby. The last point is
		// used without a check when all earlier ones are taken: with three points and point 0
		// occupied, point 1 is returned. An empty array returns null.
		for(int i=0; i<map.rescue_points.Length && !done; i++)
		{
			if(i != map.rescue_points.Length-1)
			{
				if(CheckSomethingNear(map.rescue_points[i]) == false)
				{
					temp_transform = map.rescue_points[i];
					done = true;
				}
			}
			else
			{
				temp_transform = map.rescue_points[map.rescue_points.Length-1];
			}
		}
		return temp_transform;
	}

	private bool CheckSomethingNear(Transform w)
	{
		bool something_nearby = false;
		// The radius is 10 units. The driven vehicle counts too if it is already near the point.
		Collider[] hitColliders = Physics.OverlapSphere(w.position, 10);
		for (int i = 0; i < hitColliders.Length; i++)
		{
			if(hitColliders[i].tag == "Vehicle")
			{
				something_nearby = true;
			}
		}
		return something_nearby;
	}

	public void BluePointsCombine(bool on)
	{
		// Only combines have unload points; the flag records the last state requested.
		for(int i=0; i<vehicles.Count; i++)
		{
			if(vehicles[i].tractor_or_combine == 1)
			{
				vehicles[i].combine_unload_point.SetActive(on);
			}
		}
		blue_points_active = on;
	}

	private void CameraCullDistances(float normal, float t, float s)
	{
		Camera c = main_camera.gameObject.GetComponent<Camera>();
		c.farClipPlane = normal;
		// There are 32 entries, one per layer, and a 0 falls back to farClipPlane. Layers 10 and
		// 16 use t, layer 14 uses s, and layers 9, 12 and 13 use 150, 100 and 200.
		c.layerCullDistances = new float[]{0f,0f,0f,0f,0f,0f,0f,0f,0f,150f,t,0f,100f,200f,s,0f,t,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f,0f};
	}

	private void DeviceRange()
	{
		// Device tier 0 turns fog and shadows off with the shortest distances. Tiers 1 and 2 turn
		// on fog and hard shadows with larger distances and sky. Any other tier leaves the scene's
		// settings unchanged.
		if(Level.GetDeviceRange()==0)
		{
			//idle
			CameraCullDistances(205,150,150);
			RenderSettings.fog = false;
			sky_transform.localScale = new Vector3(185,185,185);
			sun_light.shadows = LightShadows.None;
		}
		else if(Level.GetDeviceRange()==1)
		{
			//middle
			CameraCullDistances(225,170,150);
			RenderSettings.fog = true;
			sky_transform.localScale = new Vector3(205,205,205);
			sun_light.shadows = LightShadows.Hard;
		}
		else if(Level.GetDeviceRange()==2)
		{
			//max
			CameraCullDistances(235,170,150);
			RenderSettings.fog = true;
			sky_transform.localScale = new Vector3(215,215,215);
			sun_light.shadows = LightShadows.Hard;
		}

	}
}
