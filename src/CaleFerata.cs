/*
 * Runs a railway crossing. Initiate works only once: it starts lowering both barriers, retags the
 * two no-cross colliders to stop traffic and starts driving the train. When the train enters this
 * trigger, the barriers rise 2 degrees per frame until near vertical, and then the colliders are
 * retagged to let traffic pass. When the train leaves, it is destroyed. Nothing moves while
 * MainGameplay.paused is set.
 */
using UnityEngine;

public class CaleFerata : MonoBehaviour {

	public Collider dont_cross0;
	public Collider dont_cross1;

	public Transform bariera0;
	public Transform bariera1;

	public GameObject train;
	
	public bool already_done = false;
	

	bool close_barriers = false;
	bool open_barriers = false;
	bool train_go = false;
	public bool traffic_go = true;
		
	public void Initiate () {
		if(!already_done)
		{
			already_done = true;
			
			close_barriers = true;
			train_go = true;
			
			dont_cross0.tag = "caleferata_stop";
			dont_cross1.tag = "caleferata_stop";
			
			traffic_go = false;
		}
	}

	void OnTriggerEnter (Collider col) {
		if(col.tag == "train")
		{
			open_barriers = true;
		}
	}

	void OnTriggerExit (Collider col) {
		if(col.tag == "train")
		{
			train_go = false;
			Destroy(train);
		}
	}

	void LateUpdate () {
		if(!MainGameplay.paused)
		{
			if(close_barriers)
			{
				// A Lerp toward 0 with a deltaTime factor eases the barrier down, and only
				// bariera1 is checked for reaching 5 degrees.
				bariera0.localEulerAngles = new Vector3(bariera0.localEulerAngles.x, bariera0.localEulerAngles.y, Mathf.Lerp(bariera0.localEulerAngles.z, 0f, Time.deltaTime*1f));
				bariera1.localEulerAngles = new Vector3(bariera1.localEulerAngles.x, bariera1.localEulerAngles.y, Mathf.Lerp(bariera1.localEulerAngles.z, 0f, Time.deltaTime*1f));
				
				if(bariera1.localEulerAngles.z <= 5f)
				{
					close_barriers = false;
				}
			}
			
			if(open_barriers)
			{
				bariera0.localEulerAngles = new Vector3(bariera0.localEulerAngles.x, bariera0.localEulerAngles.y, bariera0.localEulerAngles.z+2f );
				bariera1.localEulerAngles = new Vector3(bariera1.localEulerAngles.x, bariera1.localEulerAngles.y, bariera1.localEulerAngles.z+2f );
				
				if(bariera1.localEulerAngles.z >= 85f)
				{
					open_barriers = false;
					dont_cross0.tag = "caleferata_go";
					dont_cross1.tag = "caleferata_go";
					
					traffic_go = true;
				}
			}
			
			if(train_go)
			{
				// The train is pushed along its local up axis and then clamped to 15 speed.
				train.GetComponent<Rigidbody>().AddRelativeForce(Vector3.up*30f, ForceMode.Acceleration);
				
				if(train.GetComponent<Rigidbody>().velocity.magnitude > 15f)
				{
					Vector3 dir = train.GetComponent<Rigidbody>().velocity.normalized;
					dir *= 15f;
					train.GetComponent<Rigidbody>().velocity = dir;
				}
			}
		}
	}
}
