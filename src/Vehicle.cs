using UnityEngine;

// A tractor, combine or truck. VehicleController drives it; this keeps its fuel, work, lights and
// the trailer (implement) it tows.
public class Vehicle : MonoBehaviour
{
	[HideInInspector]
	public MainGameplay main;
	public VehicleController vController;

	[HideInInspector]
	public int runtime_id;
	public int main_id;
	public int tractor_or_combine; //0 - tractor sau camion ; 1 - combina

	public float fuel_tank_capacity = 200f;
	public float current_fuel_left = 200f;
	[HideInInspector]
	public float fuel_percent = 1f;
	public float fuel_consumption = 0.5f; //unitati pe secunda la acceleratie maxima

	public float combine_capacity = 100f;
	[HideInInspector]
	public float combine_harvest_progress;
	[HideInInspector]
	public int harvested_plant_type; //0 - grau ; 1 - porumb
	public GameObject combine_unload_point;
	public ParticleEmitter unload_particles;

	[HideInInspector]
	public Trailer trailer;
	public Transform trailer_attach;

	public Transform[] cameras;
	[HideInInspector]
	public Transform minimap_icon;

	public VehicleLight[] low_beams;
	public VehicleLight[] high_beams;
	public VehicleLight[] reverse_lights;

	[HideInInspector]
	public bool working;
	[HideInInspector]
	public bool auto_driving;
	[HideInInspector]
	public int current_farm = -1;
	[HideInInspector]
	public bool entered_farm;
	[HideInInspector]
	public int headlight_phase;

	private Rigidbody body;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
	}

	public void Work(bool on)
	{
		working = on;
		main.SetGUIButtons();
	}

	/// <summary>
	/// Toggles the mode. Switching it off zeroes gas, because Update sets gas to 1 while
	/// auto-driving and nothing here lowers it again.
	/// </summary>
	public void AutoDrive()
	{
		auto_driving = !auto_driving;
		if(!auto_driving)
		{
			vController.gas = 0;
		}
		main.SetGUIButtons();
	}

	public void RearLights(bool on)
	{
		for(int i=0; i<reverse_lights.Length; i++)
		{
			reverse_lights[i].TurnLight(on);
		}
	}

	// 0 - stinse ; 1 - faza scurta ; 2 - faza lunga
	public void Headlights(int phase)
	{
		headlight_phase = phase;
		for(int i=0; i<low_beams.Length; i++)
		{
			low_beams[i].TurnLight(phase == 1);
		}
		for(int i=0; i<high_beams.Length; i++)
		{
			high_beams[i].TurnLight(phase == 2);
		}
		main.HeadlightsPhase(phase);
	}

	public void UnloadCombine(bool on)
	{
		unload_particles.emit = on;
	}

	public void DetachTrailer()
	{
		// Needs a hitched trailer; a null trailer throws. The dropped trailer stays stopped and
		// frozen until a vehicle hitches it again, which clears the constraints.
		Rigidbody tb = trailer.GetComponent<Rigidbody>();
		tb.velocity = Vector3.zero;
		tb.constraints = RigidbodyConstraints.FreezeAll;
		trailer.attached_to_vehicle = null;
		trailer.can_be_attached = true;
		trailer = null;
		if(main.curr_driving_vehicle == runtime_id)
		{
			main.main_camera.ZoomTrailer(false);
		}
		main.SetGUIButtons();
	}

	void OnTriggerEnter(Collider col)
	{
		if(col.tag == "caleferata_start")
		{
			col.transform.parent.GetComponent<CaleFerata>().Initiate();
			return;
		}

		// hitching: the collider is a trailer's trailer_attach
		Trailer t = col.GetComponentInParent<Trailer>();
		// Hitches only through the trailer's own attach collider, only a trailer that is free, and
		// only while this vehicle tows nothing.
		if(t != null && t.trailer_attach == col.gameObject && t.can_be_attached && trailer == null)
		{
			trailer = t;
			t.attached_to_vehicle = this;
			t.can_be_attached = false;
			t.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			if(main.curr_driving_vehicle == runtime_id)
			{
				main.main_camera.ZoomTrailer(true);
			}
			main.SetGUIButtons();
		}
	}

	void Update()
	{
		if(auto_driving)
		{
			vController.gas = 1;
		}

		// fuel burns with the throttle while driven; the message shows once, on reaching 0
		if(main.curr_driving_vehicle == runtime_id && vController.gas > 0f && current_fuel_left > 0f)
		{
			// The burn scales with throttle: full gas at 0.5 per second empties a 200 tank in 400
			// s.
			current_fuel_left -= vController.gas * fuel_consumption * Time.deltaTime;
			if(current_fuel_left <= 0f)
			{
				current_fuel_left = 0f;
				main.CloseMsgPanel();
				main.msg_out_of_fuel.SetActive(true);
			}
		}
		fuel_percent = current_fuel_left / fuel_tank_capacity;

		// painting the field under the implement
		if(working && trailer != null && trailer.id != 3 && current_farm != -1 && entered_farm)
		{
			// Without a center_of_action, the trailer's own origin is the painted point.
			Vector3 pos = (trailer.center_of_action != null) ? trailer.center_of_action.position : trailer.transform.position;
			// a combine with a header (0 wheat, 4 corn) gains a unit for each newly cut cell, up to its capacity
			if(main.farms[current_farm].Paint(pos) && tractor_or_combine == 1 && (trailer.id == 0 || trailer.id == 4))
			{
				// Adds one unit per newly painted cell, not per second, capped at
				// combine_capacity; the plant type follows whichever header cut last.
				combine_harvest_progress = Mathf.Min(combine_harvest_progress + 1f, combine_capacity);
				harvested_plant_type = (trailer.id == 0) ? 0 : 1;
			}
		}
	}

	/// <summary>
	/// Towed here before the physics step so the trailer moves with the vehicle, and again in
	/// LateUpdate so it sits on the hitch after Update.
	/// </summary>
	void FixedUpdate()
	{
		Tow();
	}

	void LateUpdate()
	{
		Tow();
		if(minimap_icon != null)
		{
			minimap_icon.position = new Vector3(transform.position.x, minimap_icon.position.y, transform.position.z);
		}
	}

	// the hitched trailer sits at trailer_attach, turned and moving as the vehicle
	private void Tow()
	{
		if(trailer == null)
		{
			return;
		}
		trailer.transform.position = trailer_attach.position;
		// Takes the vehicle's whole rotation, so the trailer never swings relative to it.
		trailer.transform.rotation = transform.rotation;
		trailer.GetComponent<Rigidbody>().velocity = body.velocity;
	}
}
