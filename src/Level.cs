/*
 * Static accessors over PlayerPrefs, where per-vehicle and per-farm keys are built by appending
 * the id, for example "owned_vehicle_5" or "farm_level_1". Several keys only have a getter here
 * (map, farm level, sensitivity, speed unit, remove_ads), and several only have a setter
 * (new_game, saved_once, big plant growth, driving_popup). Nothing here writes to disk. Values
 * live in PlayerPrefs until it is saved.
 */
using UnityEngine;

// Saved game and settings. Every value has its own PlayerPrefs key; vehicle ids and farm ids are
// part of the key. The defaults are those of a new game.
public static class Level
{
	/// <summary>
	/// These two are plain statics, not stored in PlayerPrefs, so they start at 0 in each run.
	/// </summary>
	public static int free_ride = 0;
	public static int showads = 0;

	// MONEY, MAP, START
	public static int GetMoney() { return PlayerPrefs.GetInt("money", 20000); }
	/// <summary>
	/// The getter above returns 20000 when nothing is saved.
	/// </summary>
	public static void SetMoney(int v) { PlayerPrefs.SetInt("money", v); }

	/// <summary>
	/// The default is map 0.
	/// </summary>
	public static int GetMap() { return PlayerPrefs.GetInt("map", 0); }

	public static int GetFirstStart() { return PlayerPrefs.GetInt("first_start", 0); }
	public static void SetFirstStart(int v) { PlayerPrefs.SetInt("first_start", v); }

	public static void SetNewGame(int v) { PlayerPrefs.SetInt("new_game", v); }

	public static void SetSavedOnce(int v) { PlayerPrefs.SetInt("saved_once", v); }

	// VEHICLES (by id)
	public static int GetOwnedVehicle(int id)
	{
		// a new game owns one tractor, one combine and their implements
		int def = (id == 0 || id == 5 || id == 8 || id == 10 || id == 13 || id == 16 || id == 18) ? 1 : 0;
		// With no saved key, ids 0, 5, 8, 10, 13, 16 and 18 return 1 and every other id returns 0:
		// GetOwnedVehicle(5) gives 1, GetOwnedVehicle(6) gives 0. A saved value overrides the
		// default either way.
		return PlayerPrefs.GetInt("owned_vehicle_" + id, def);
	}
	public static void SetOwnedVehicle(int id, int v) { PlayerPrefs.SetInt("owned_vehicle_" + id, v); }

	public static int GetLastDrivingVehicle() { return PlayerPrefs.GetInt("last_driving_vehicle", 0); }
	public static void SetLastDrivingVehicle(int v) { PlayerPrefs.SetInt("last_driving_vehicle", v); }

	/// <summary>
	/// Each coordinate defaults to 0 separately, so a vehicle with nothing saved reads as the
	/// origin.
	/// </summary>
	public static float GetVehiclePosX(int id) { return PlayerPrefs.GetFloat("vehicle_pos_x_" + id, 0f); }
	public static float GetVehiclePosY(int id) { return PlayerPrefs.GetFloat("vehicle_pos_y_" + id, 0f); }
	public static float GetVehiclePosZ(int id) { return PlayerPrefs.GetFloat("vehicle_pos_z_" + id, 0f); }
	public static void SetVehiclePosX(int id, float v) { PlayerPrefs.SetFloat("vehicle_pos_x_" + id, v); }
	public static void SetVehiclePosY(int id, float v) { PlayerPrefs.SetFloat("vehicle_pos_y_" + id, v); }
	public static void SetVehiclePosZ(int id, float v) { PlayerPrefs.SetFloat("vehicle_pos_z_" + id, v); }

	/// <summary>
	/// Rotation components default to 0 as well.
	/// </summary>
	public static float GetVehicleRotX(int id) { return PlayerPrefs.GetFloat("vehicle_rot_x_" + id, 0f); }
	public static float GetVehicleRotY(int id) { return PlayerPrefs.GetFloat("vehicle_rot_y_" + id, 0f); }
	public static float GetVehicleRotZ(int id) { return PlayerPrefs.GetFloat("vehicle_rot_z_" + id, 0f); }
	public static void SetVehicleRotX(int id, float v) { PlayerPrefs.SetFloat("vehicle_rot_x_" + id, v); }
	public static void SetVehicleRotY(int id, float v) { PlayerPrefs.SetFloat("vehicle_rot_y_" + id, v); }
	public static void SetVehicleRotZ(int id, float v) { PlayerPrefs.SetFloat("vehicle_rot_z_" + id, v); }

	/// <summary>
	/// Fuel is stored as an int, so a fractional fuel level loses its fraction when saved. The
	/// default of 200 matches a full tank.
	/// </summary>
	public static int GetVehicleFuel(int id) { return PlayerPrefs.GetInt("vehicle_fuel_" + id, 200); }
	public static void SetVehicleFuel(int id, int v) { PlayerPrefs.SetInt("vehicle_fuel_" + id, v); }

	public static int GetPlantCombine(int id) { return PlayerPrefs.GetInt("plant_combine_" + id, 0); }
	public static void SetPlantCombine(int id, int v) { PlayerPrefs.SetInt("plant_combine_" + id, v); }
	public static int GetProgressCombine(int id) { return PlayerPrefs.GetInt("progress_combine_" + id, 0); }
	public static void SetProgressCombine(int id, int v) { PlayerPrefs.SetInt("progress_combine_" + id, v); }

	public static int GetPlantTrailer(int id) { return PlayerPrefs.GetInt("plant_trailer_" + id, 0); }
	public static void SetPlantTrailer(int id, int v) { PlayerPrefs.SetInt("plant_trailer_" + id, v); }
	public static int GetProgressTrailer(int id) { return PlayerPrefs.GetInt("progress_trailer_" + id, 0); }
	public static void SetProgressTrailer(int id, int v) { PlayerPrefs.SetInt("progress_trailer_" + id, v); }

	// GAME STATE
	public static float GetCurrentTime() { return PlayerPrefs.GetFloat("current_time", 12f); }
	/// <summary>
	/// The getter above returns 12 when unset.
	/// </summary>
	public static void SetCurrentTime(float v) { PlayerPrefs.SetFloat("current_time", v); }

	/// <summary>
	/// The default is 0, which is also the lowest value SetLastTutorial can store: -1 becomes 0,
	/// and 4 stays 4.
	/// </summary>
	public static int GetLastTutorial() { return PlayerPrefs.GetInt("last_tutorial", 0); }
	// SaveGame stores the step before the current one; at step 0 that is the first step, not -1.
	public static void SetLastTutorial(int v) { PlayerPrefs.SetInt("last_tutorial", Mathf.Max(v, 0)); }

	public static int GetTotalTime() { return PlayerPrefs.GetInt("total_time", 0); }
	public static void SetTotalTime(int v) { PlayerPrefs.SetInt("total_time", v); }

	/// <summary>
	/// Animals.Awake reads these three counts.
	/// </summary>
	public static int GetMilk() { return PlayerPrefs.GetInt("milk", 0); }
	public static void SetMilk(int v) { PlayerPrefs.SetInt("milk", v); }
	public static int GetEggs() { return PlayerPrefs.GetInt("eggs", 0); }
	public static void SetEggs(int v) { PlayerPrefs.SetInt("eggs", v); }
	public static int GetCheese() { return PlayerPrefs.GetInt("cheese", 0); }
	public static void SetCheese(int v) { PlayerPrefs.SetInt("cheese", v); }

	// A purchase: no setter here.
	public static int GetRemoveAds() { return PlayerPrefs.GetInt("remove_ads", 0); }

	// SETTINGS
	public static int GetDeviceRange() { return PlayerPrefs.GetInt("device_range", 1); }
	/// <summary>
	/// The getter above defaults to 1.
	/// </summary>
	public static void SetDeviceRange(int v) { PlayerPrefs.SetInt("device_range", v); }
	public static float GetSensitivity() { return PlayerPrefs.GetFloat("sensitivity", 1f); }
	public static int GetSpeed() { return PlayerPrefs.GetInt("speed_unit", 0); }

	/// <summary>
	/// Default 1 is the mode in which InputController applies the left and right buttons to
	/// steering.
	/// </summary>
	public static int GetDrivingMode() { return PlayerPrefs.GetInt("driving_mode", 1); }
	public static void SetDrivingMode(int v) { PlayerPrefs.SetInt("driving_mode", v); }

	/// <summary>
	/// This is the only accessor for the "driving_popup" key.
	/// </summary>
	public static void SetSetDrivingPopup(int v) { PlayerPrefs.SetInt("driving_popup", v); }

	// FARMS (by farm id)
	public static int GetOwnedFarm(int farm) { return PlayerPrefs.GetInt("owned_farm_" + farm, farm == 0 ? 1 : 0); }
	/// <summary>
	/// With nothing saved, farm 0 is owned and every other farm is not. Farm.OnTriggerEnter treats
	/// only the value 1 as owned.
	/// </summary>
	public static void SetOwnedFarm(int farm, int v) { PlayerPrefs.SetInt("owned_farm_" + farm, v); }

	/// <summary>
	/// The default level of 1 means Farm.Start skips restoring cut plants, which it does only at
	/// level 4.
	/// </summary>
	public static int GetFarmLevel(int farm) { return PlayerPrefs.GetInt("farm_level_" + farm, 1); }

	/// <summary>
	/// Farm.Start reads this on load. The big-plant value below has a setter only.
	/// </summary>
	public static float GetSmallPlantGrowProgress(int farm) { return PlayerPrefs.GetFloat("small_plant_grow_" + farm, 0f); }
	public static void SetSmallPlantGrowProgress(int farm, float v) { PlayerPrefs.SetFloat("small_plant_grow_" + farm, v); }
	public static void SetBigPlantGrowProgress(int farm, float v) { PlayerPrefs.SetFloat("big_plant_grow_" + farm, v); }

	/// <summary>
	/// This count is paired with the control texture. Farm.GetProgressBar divides it by 1024: 512
	/// painted cells give 50.
	/// </summary>
	public static int GetFarmPaintedPixels(int farm) { return PlayerPrefs.GetInt("farm_painted_pixels_" + farm, 0); }
	public static void SetFarmPaintedPixels(int farm, int v) { PlayerPrefs.SetInt("farm_painted_pixels_" + farm, v); }

	public static int GetFarmTotCutPlants(int farm) { return PlayerPrefs.GetInt("farm_tot_cut_plants_" + farm, 0); }
	public static void SetFarmTotCutPlants(int farm, int v) { PlayerPrefs.SetInt("farm_tot_cut_plants_" + farm, v); }

	/// <summary>
	/// Farm.Start uses a saved string only if its length is exactly 32 * 32 = 1024. Any other
	/// length, the default included, leaves the freshly made grid.
	/// </summary>
	public static string GetFarmControlTexture(int farm) { return PlayerPrefs.GetString("farm_control_texture_" + farm, ""); }
	public static void SetFarmControlTexture(int farm, string v) { PlayerPrefs.SetString("farm_control_texture_" + farm, v); }

	/// <summary>
	/// One character per plant, where '1' means cut. A string shorter than the plant array restores
	/// only the first plants.
	/// </summary>
	public static string GetFarmCutPlants(int farm) { return PlayerPrefs.GetString("farm_cut_plants_" + farm, ""); }
	public static void SetFarmCutPlants(int farm, string v) { PlayerPrefs.SetString("farm_cut_plants_" + farm, v); }
}
