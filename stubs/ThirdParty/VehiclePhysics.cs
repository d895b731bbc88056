// Stand-in for the vehicle physics package (CarController, Drivetrain, CarDynamics, CarDamage): only the members
// the game's scripts call, with a small working drive model in place of the real simulation.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	// 0 reverse, 1 neutral, 2 and up forward.
	public int gear = 1;
	public float[] gearRatios = { -3f, 0f, 3f, 2f, 1.5f };
	// Speed along the body's forward in m/s, as a magnitude.
	public float velo;
	public float maxPower = 100f;
	public float maxRPM = 2500f;
	[HideInInspector]
	public float initialMaxPower;
	[HideInInspector]
	public float initialmaxRPM;

	private void Start()
	{
		initialMaxPower = maxPower;
		initialmaxRPM = maxRPM;
	}
}

public class CarDynamics : MonoBehaviour
{
	public float airDensity = 1.2f;
}

public class CarDamage : MonoBehaviour
{
	// A repair request; cleared once served.
	public bool repair;

	private void Update()
	{
		if (repair)
			repair = false;
	}
}

public abstract class CarController : MonoBehaviour
{
	public Drivetrain drivetrain;
	// Seconds to turn the steering from straight to full lock, and back to straight; 0 is at once.
	public float steerTime = 1f;
	public float steerReleaseTime = 1f;

	// Acceleration per unit of maxPower at full throttle (m/s² per power unit).
	private const float PowerToAccel = 0.04f;
	// Top speed in m/s is maxRPM × this ÷ |gear ratio|.
	private const float RpmToSpeed = 0.01f;
	private const float BrakeDecel = 8f;
	// Rolling resistance when no throttle is given.
	private const float RollDecel = 0.5f;
	// Yaw rate at full steer, in degrees per second per m/s of speed (30°/s at 5 m/s).
	private const float YawPerSpeed = 6f;

	private float steering;
	private Rigidbody body;

	protected abstract void GetInput(out float throttle, out float brake, out float steer, out float handbrake, out float clutch, out bool startEngine, out int targetGear);

	private void Start()
	{
		Fetch();
	}

	private void Fetch()
	{
		if (drivetrain == null)
			drivetrain = GetComponent<Drivetrain>();
		if (body == null)
			body = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		Fetch();
		if (drivetrain == null || body == null)
			return;
		float throttle, brake, steer, handbrake, clutch;
		bool startEngine;
		int targetGear;
		GetInput(out throttle, out brake, out steer, out handbrake, out clutch, out startEngine, out targetGear);
		float dt = Time.deltaTime;

		float[] ratios = drivetrain.gearRatios;
		int gears = ratios == null ? 0 : ratios.Length;
		drivetrain.gear = Mathf.Clamp(targetGear, 0, Mathf.Max(gears - 1, 0));

		// Steering eases toward the input.
		steer = Mathf.Clamp(steer, -1f, 1f);
		float easeTime = steer == 0f ? steerReleaseTime : steerTime;
		steering = easeTime <= 0f ? steer : Mathf.MoveTowards(steering, steer, dt / easeTime);

		Vector3 forward = transform.forward;
		float speed = Vector3.Dot(body.velocity, forward);

		// Throttle drives along forward by the gear's direction, up to the gear's top speed.
		int dir = drivetrain.gear == 0 ? -1 : (drivetrain.gear == 1 ? 0 : 1);
		float ratio = drivetrain.gear < gears ? Mathf.Abs(ratios[drivetrain.gear]) : 0f;
		throttle = Mathf.Clamp01(throttle);
		if (dir != 0 && ratio > 0f && throttle > 0f)
		{
			float top = drivetrain.maxRPM * RpmToSpeed / ratio;
			float accel = throttle * drivetrain.maxPower * PowerToAccel;
			if (speed * dir < top)
				speed = dir * Mathf.Min(speed * dir + accel * dt, top);
		}
		else
		{
			speed = Mathf.MoveTowards(speed, 0f, RollDecel * dt);
		}

		// Brakes slow it to a stop, never past it.
		float stop = Mathf.Max(Mathf.Clamp01(brake), Mathf.Clamp01(handbrake));
		speed = Mathf.MoveTowards(speed, 0f, stop * BrakeDecel * dt);

		// While moving, steering turns the body; the velocity follows the new forward.
		if (speed != 0f && steering != 0f)
			transform.Rotate(0f, steering * YawPerSpeed * speed * dt, 0f);
		body.velocity = transform.forward * speed;
		drivetrain.velo = Mathf.Abs(speed);
	}
}
