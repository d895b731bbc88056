using UnityEngine;

// The on-screen wheel (driving mode 2): the touch turns it, and while enabled its angle steers
// the driven vehicle.
public class TouchSteeringWheel : MonoBehaviour
{
	public MainGameplay main;
	public GameObject sprite;
	public float angle;
	public float max_angle = 90f;

	public bool visible
	{
		get { return sprite.activeSelf; }
		set { sprite.SetActive(value); }
	}

	public void Turn(float degrees)
	{
		angle = degrees;
	}

	public void Release()
	{
		angle = 0f;
	}

	void Update()
	{
		main.vehicles[main.curr_driving_vehicle].vController.steer = Mathf.Clamp(angle / max_angle, -1f, 1f);
	}
}
