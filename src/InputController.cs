using UnityEngine;

// The on-screen pedals and steer buttons. Their state is held and applied each frame to the
// driven vehicle's VehicleController; the handbrake is left alone.
public class InputController : MonoBehaviour
{
	public MainGameplay main;

	private static bool gas_pressed;
	private static bool brake_pressed;
	private static bool left_pressed;
	private static bool right_pressed;

	public static void RestartPressed()
	{
		gas_pressed = false;
		brake_pressed = false;
		left_pressed = false;
		right_pressed = false;
	}

	public void Gas(bool pressed)
	{
		gas_pressed = pressed;
	}

	public void Brake(bool pressed)
	{
		brake_pressed = pressed;
	}

	public void SteerLeft(bool pressed)
	{
		left_pressed = pressed;
	}

	public void SteerRight(bool pressed)
	{
		right_pressed = pressed;
	}

	void Update()
	{
		Vehicle v = main.vehicles[main.curr_driving_vehicle];
		// an auto-driving vehicle keeps its own throttle
		if(!v.auto_driving)
		{
			v.vController.gas = gas_pressed ? 1f : 0f;
		}
		v.vController.brakeValue = brake_pressed ? 1f : 0f;
		if(Level.GetDrivingMode() == 1)
		{
			v.vController.steer = (right_pressed ? 1f : 0f) - (left_pressed ? 1f : 0f);
		}
	}
}
