using UnityEngine;

// The main camera (a Camera on this object) follows the driven vehicle's first camera point.
public class CameraController : MonoBehaviour
{
	[HideInInspector]
	public MainGameplay main;
	[HideInInspector]
	public Transform[] veh_cameras;

	public float trailer_distance = 6f; //cat se da inapoi cand are remorca
	private float extra_distance;

	public void VehicleSwitch(Transform[] cameras)
	{
		veh_cameras = cameras;
	}

	public void ZoomTrailer(bool on)
	{
		extra_distance = on ? trailer_distance : 0f;
	}

	void LateUpdate()
	{
		if(veh_cameras == null || veh_cameras.Length == 0)
		{
			return;
		}
		Transform point = veh_cameras[0];
		transform.position = point.position - point.forward * extra_distance;
		transform.rotation = point.rotation;
	}
}
