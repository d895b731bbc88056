/*
 * Passes player input to the inherited CarController through its GetInput override. Other code
 * sets the public gas, brakeValue, handbrakeValue and steer fields, and GetInput copies them out
 * on each call. It uses device tilt for steering when drivingMode is 0 and this vehicle is the one
 * being driven. It gives zero throttle when the vehicle is not driven or has no fuel left. The
 * gear methods queue a request that GetInput applies once.
 */
using UnityEngine;

public class VehicleController : CarController
{
	public MainGameplay main;

	public Vehicle vehicle;

	[HideInInspector]
	public float vehicleSpeed;

	public float gas;

	public float brakeValue;

	public float handbrakeValue;

	public float steer;

	/// <summary>
	/// True means no gear request is pending. The gear methods set it to false, and GetInput sets
	/// it back to true after passing gear_to_change on a single time.
	/// </summary>
	private bool changed_gear = true;

	public int gear_to_change = 1;

	private float steerSensitivity;

	private int drivingMode;

	public int damageLevel;

	private int mph;

	private float crash_last_update;

	private void Awake()
	{
		RefreshSteeringMode();
		steerSensitivity = Level.GetSensitivity();
		mph = Level.GetSpeed();
	}

	public void RefreshSteeringMode()
	{
		drivingMode = Level.GetDrivingMode();
		// Mode 1 sets steerTime to 2, and every other mode sets both steerTime and
		// steerReleaseTime to zero.
		if (drivingMode == 1)
		{
			steerTime = 2f;
			return;
		}
		steerTime = 0f;
		steerReleaseTime = 0f;
	}

	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		clutchInput = 0f;
		startEngineInput = false;
		if (drivingMode == 0 && main.curr_driving_vehicle == vehicle.runtime_id)
		{
			steerInput = Input.acceleration.x * steerSensitivity;
		}
		else
		{
			steerInput = steer;
		}
		if (main.curr_driving_vehicle == vehicle.runtime_id && vehicle.current_fuel_left > 0f)
		{
			throttleInput = gas;
		}
		else
		{
			throttleInput = 0f;
		}
		brakeInput = brakeValue;
		handbrakeInput = handbrakeValue;
		// A pending request sets the gear for one call only; later calls keep the drivetrain's
		// current gear.
		if (!changed_gear)
		{
			targetGear = gear_to_change;
			changed_gear = true;
		}
		else
		{
			targetGear = drivetrain.gear;
		}
		vehicleSpeed = drivetrain.velo * 3.6f;
		// At a scaled speed below 5, gas over 0.3 forces gear 2 unless reverse (gear_to_change 0)
		// was the last request. For example, gas 0.5 at speed 2 with gear_to_change 1 gives
		// targetGear 2.
		if (vehicleSpeed >= 5f)
		{
			return;
		}
		if (gas > 0.3f)
		{
			if (targetGear != 2 && gear_to_change != 0)
			{
				targetGear = 2;
			}
		}
	}

	public void GearForward()
	{
		changed_gear = false;
		gear_to_change = 2;
	}

	public void GearReverse()
	{
		changed_gear = false;
		gear_to_change = 0;
	}

	public void ManualUp()
	{
		// Shifts up only when gear+1 is still a valid index into gearRatios; with 5 ratios, gear 4
		// cannot shift up.
		if (drivetrain.gearRatios.Length > drivetrain.gear + 1)
		{
			changed_gear = false;
			gear_to_change = drivetrain.gear + 1;
		}
	}

	public void ManualDown()
	{
		if (drivetrain.gear - 1 >= 0)
		{
			changed_gear = false;
			gear_to_change = drivetrain.gear - 1;
		}
	}

	public void RepairCar()
	{
		damageLevel = 0;
		drivetrain.maxPower = drivetrain.initialMaxPower;
		drivetrain.maxRPM = drivetrain.initialmaxRPM;
		gameObject.GetComponent<CarDamage>().repair = true;
	}
}
