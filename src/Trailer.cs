using UnityEngine;

public class Trailer : MonoBehaviour {

	public int main_id;
	public MainGameplay main;
	public int id;
	[HideInInspector]public int runtime_id;
	public Vehicle attached_to_vehicle;
	[HideInInspector]public Transform minimap_icon;

	public Transform[] rotable_wheels_L; //cu prefix-ul "L" - ie roata stanga / rotate in 1 singura directia - in functie de cat avanzeaza
	public Transform[] rotable_wheels_R; //cu prefix-ul "R" - ie roata dreap / rotate in 1 singura directia - in functie de cat avanzeaza

	public Transform center_of_action; //numai pentru plug
	public GameObject trailer_attach; //numai pentru plug - ie locatia unde se ataseaza tractorul
	public BoxCollider coll;
	[HideInInspector]public bool can_be_attached = true;
	public float lower_limit = -5f;
	public float higher_limit = -5f;
	public float swing_limit1;
	public float swing_limit2;
	public float high_twist;
	public float low_twist;

	public int plow_paint_pixels = 4; //cati pixelii o sa ii arunce inainte
	public ParticleEmitter particles;
	public Transform plow_pivot0;
	public Transform plow_pivot1;
	public Transform rotable_text; //doar cand atasare

	public RotateHead rotate_head;

	public float height_multiplier = 1f; //cat de "sus" se ridica currentPercent cand se incarca (cat de mult plantele in remorca)
	public float load_max_height = 1f; //cat de sus ajunge currentProgress cand are 100%
	public float trailer_load_capacity = 100f; //capacitatea remorcii (cat se duce maxim)
	public float lowering_degree = 90f; //in cat grade roti lowering (ia de la rotatia minima pana la maximum)
	private bool move_load = false;
	public int trailer_id; //0 - pentru cea de grau ; 1 - pentru cea de pomusoare
	[HideInInspector]public int plant_type; //0 - grau ; 1 - porumb
	public GameObject remorca_grau;
	public GameObject remorca_porumb;
	[HideInInspector]public float percent_loaded = 0f;
	private Vehicle combine;
	private bool unload_from_combine = false;
	private float last_update_unload = 0f;
	private bool unload_harvest = false;
	private int unloading_harvest_anim = 0; //0 - normala ; -1 - mergem la deschidere ; 1 - mergel la inchidere
	public Transform remorca_pivot_bena; //numai pentru cea de "media" remorci
	public Transform remorca_pivot_usa; //numai pentru cea de "media" remorci
	private Vector3 init_pos_plants;
	public ParticleEmitter remorca_particles;
	private Point current_point;

	public int cap_combina_tip = 0; //tipul de cap care e potrivit pentru combina atasata acestei remorci
	public int semanatoare_tip_seed = 0; //tipul de seed de pus la semanatoare

	public Transform left_part;
	public Transform right_part;

	public VehicleLight[] blinkersL;
	public VehicleLight[] blinkersR;
	public VehicleLight[] stops;
	public VehicleLight[] reverse;

	// Use this for initialization - mostly for proper loading with specific number of plants
	void Awake () {
		// The trailer starts fully frozen; presumably the constraints are lifted elsewhere once it
		// is attached.
		GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

		// Only id 3, the tipping trailer, keeps a grain load; its saved progress is restored here
		// so the plants appear at the right height.
		if (id==3) {
			if (remorca_particles!=null) remorca_particles.emit = false;
			init_pos_plants = remorca_grau.transform.localPosition;
			
			//load the plants info for the combine trailer
			percent_loaded = Level.GetProgressTrailer(main_id);
			if (percent_loaded>0) {
				plant_type = Level.GetPlantTrailer(main_id);
				if (plant_type==0) {
					remorca_grau.SetActive(true);
				} else {
					remorca_porumb.SetActive(true);
				}

				if (plant_type==0) {
					// The load height scales with the fill ratio: 50 of 100 with a multiplier of 1
					// puts the plants at y = 0.5.
					remorca_grau.transform.localPosition = new Vector3(remorca_grau.transform.localPosition.x, (percent_loaded/trailer_load_capacity)*height_multiplier, remorca_grau.transform.localPosition.z);
				} else {
					remorca_porumb.transform.localPosition = new Vector3(remorca_porumb.transform.localPosition.x, (percent_loaded/trailer_load_capacity)*height_multiplier, remorca_porumb.transform.localPosition.z);
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider col) {
		if (col.tag=="cut_plant") {
			if (attached_to_vehicle!=null && id==1) {//if the combine with a cutting trailer is attached - the id==1 only for the cutting trailer, not for the other types
				if (attached_to_vehicle.working) col.transform.parent.gameObject.GetComponent<Plant>().SetActivePlant(-1);
			}
		}		
		
		//only apply to "Remorca BENA"
		if (id==3) {
			if (col.tag=="unload_combine") {
				// A full trailer ignores the combine, so it never starts a transfer that cannot
				// take any grain.
				if ((percent_loaded/trailer_load_capacity)<1f) {
					// The combine's Vehicle sits two levels above its unload trigger.
					combine = col.transform.parent.transform.parent.gameObject.GetComponent<Vehicle>();
					main.BluePointsCombine(false);

					//first check if there is anything in the combine
					if (combine.combine_harvest_progress>0f) {
						unload_from_combine = true;
						
						//set the plant type first
						plant_type = combine.harvested_plant_type;
					
						if (plant_type==0) {
							remorca_grau.SetActive(true);
						} else {
							remorca_porumb.SetActive(true);
						}

						combine.UnloadCombine(true); //valoarea parametrului e daca este sau nu in remorca
					}
				}

			//check to see if the factory sign has been hit
			} else if (col.tag=="point_unload") {
				//get the point
				current_point = col.gameObject.GetComponent<Point>();

				//hide it
				current_point.Hide();

				//open the back
				unloading_harvest_anim = -1;

				remorca_particles.emit = true;
				unload_harvest = true;

				//brake the vehicle if attached to that one
				if (attached_to_vehicle && percent_loaded>0f) {
					// The towing vehicle is held still while a load is tipped; an empty trailer is not held.
					attached_to_vehicle.vController.handbrakeValue = 1f;
				}
			}
		}
	}
	
	void OnTriggerExit(Collider col) {

		// Only the tipping trailer tips at the sale point, as on entering it.
		if (id==3 && col.tag=="point_unload") {
			if (current_point!=null) current_point.Unhide();

			//close the back
			unloading_harvest_anim = 1;

			//stop the particles
			remorca_particles.emit = false;
			unload_harvest = false;
			
			//detach the truck
			main.vehicles[main.curr_driving_vehicle].vController.handbrakeValue = 0f;

		} else if (col.tag=="unload_combine") {
			main.BluePointsCombine(true);
			unload_from_combine = false;
			
			if (combine != null) {
				combine.UnloadCombine(false);
				
				//unset the combine variable
				combine = null;
			}

			// Without this, the height would keep easing after the combine drives away.
			move_load = false;
		}
	}

	// Update is called once per frame
	void LateUpdate () {
		//make the wheels rotate
		if (rotable_wheels_L.Length>0) {
			for (int i=0; i<rotable_wheels_L.Length; i++) {
				// The left and right wheels turn in opposite signs because their models are
				// mirrored; the spin follows speed, not direction.
				rotable_wheels_L[i].Rotate (new Vector3 (GetComponent<Rigidbody>().velocity.magnitude*-4.5f, 0f, 0f));
			}
		}
		
		if (rotable_wheels_R.Length>0) {
			for (int i=0; i<rotable_wheels_R.Length; i++) {
				rotable_wheels_R[i].Rotate (new Vector3 (GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0f, 0f));
			}
		}
	
		//rotate the icon
		if (rotable_text!=null) {
			if (can_be_attached) {
				if (!rotable_text.gameObject.activeSelf) rotable_text.gameObject.SetActive(true);
				// The attach label is kept facing the camera only while it can be attached.
				rotable_text.LookAt(Camera.main.transform.position, Vector3.up);
			} else {
				if (rotable_text.gameObject.activeSelf) rotable_text.gameObject.SetActive(false);
			}
		}

		//logic for remorca bena
		if (id==3) {
			//load from combine
			if (move_load) {
				if (plant_type==0) {
					// The height eases toward its target at a rate of 2 per second, rather than
					// jumping there, while the combine is transferring.
					remorca_grau.transform.localPosition = new Vector3(remorca_grau.transform.localPosition.x, Mathf.Lerp(remorca_grau.transform.localPosition.y, (percent_loaded/trailer_load_capacity)*height_multiplier, Time.deltaTime*2f), remorca_grau.transform.localPosition.z);
				} else {
					remorca_porumb.transform.localPosition = new Vector3(remorca_porumb.transform.localPosition.x, Mathf.Lerp(remorca_porumb.transform.localPosition.y, (percent_loaded/trailer_load_capacity)*height_multiplier, Time.deltaTime*2f), remorca_porumb.transform.localPosition.z);
				}
			}
			
			//only if something loaded
			if (combine!=null && unload_from_combine) {
				// One unit moves every 0.1 seconds, regardless of frame rate: a load of 40 units
				// takes about 4 seconds to transfer.
				if (Time.time-last_update_unload>0.1f) {
					//update the percent
					combine.combine_harvest_progress--;
					percent_loaded++;

					//update the state so that the height of the plants is correct
					move_load = true;
					
					// The load counts up by exactly 1 per step, so with a whole-number capacity it
					// hits this ratio exactly; with a fractional capacity the ratio steps over 1
					// and this stop never fires.
					if ((percent_loaded/trailer_load_capacity)==1f) {
						unload_from_combine = false;
						combine.UnloadCombine(false);
						combine = null;
						move_load = false;
					} else if (combine.combine_harvest_progress==0f) {
						unload_from_combine = false;
						combine.UnloadCombine(false);
						combine = null;
						move_load = false;
					}

					last_update_unload = Time.time;
				}
			} else if (unload_harvest) {
				//only updates if 0.1f time unit passed
				if (Time.time-last_update_unload>0.1f) {
					// This guard matters on the tick right after selling: it stops the load from
					// going negative while the trailer stays on the sale point.
					if (percent_loaded>0f) {
						//give the money of points
						percent_loaded--;
						// Each unit sold pays 25, so a full trailer with a capacity of 100 earns
						// 2500.
						main.money+=25;

						move_load = true;
						
						// The load only ever moves by whole units, so an integer-valued load
						// reaches exactly 0 here.
						if (percent_loaded==0f) {
							//set the height back to default
							remorca_grau.transform.localPosition = init_pos_plants;
							remorca_porumb.transform.localPosition = init_pos_plants;
							
							//stop the particles
							remorca_particles.emit = false;
							
							//close the backs
							unloading_harvest_anim = 1;
							
							//dettach the truck if attached
							unload_harvest = false;
							if (attached_to_vehicle) {
								attached_to_vehicle.vController.handbrakeValue = 0f;
							}

							remorca_grau.SetActive(false);
							remorca_porumb.SetActive(false);

							move_load = false;

							//close any open panel
							main.CloseMsgPanel();

							//open the vanzare surplus panel
							main.msg_sold_harvest.SetActive(true);

							//ad
							main.ShowFullScreenAd(true);

							//tutorial
							if (main.tutorial.curr_tut==9) {
								// Step 9 waits for the first sale; later steps only show the sold
								// message again.
								main.tutorial.ShowNext();
							} else if (main.tutorial.curr_tut>9) {
								main.CloseMsgPanel();
								main.msg_sold_harvest.SetActive(true);
							}
						}
					}
					
					last_update_unload = Time.time;
				}
			}

			//opening / closing "bena"
			if (unloading_harvest_anim==-1) { //mergem la pozitia de deschidere
				if (trailer_id==0) {
					remorca_pivot_bena.localEulerAngles = new Vector3(Mathf.LerpAngle(remorca_pivot_bena.localEulerAngles.x, -30f, Time.deltaTime*1f), remorca_pivot_bena.localEulerAngles.y, remorca_pivot_bena.localEulerAngles.z);
					remorca_pivot_usa.localEulerAngles = new Vector3(Mathf.LerpAngle(remorca_pivot_usa.localEulerAngles.x, 30f, Time.deltaTime*1f), remorca_pivot_usa.localEulerAngles.y, remorca_pivot_usa.localEulerAngles.z);

					//if moved the whole way (the angle reads 0..360, so -29 is taken as a signed angle)
					if (Mathf.DeltaAngle(0f, remorca_pivot_bena.localEulerAngles.x)<-29f) {
						remorca_pivot_bena.localEulerAngles = new Vector3(-30f, remorca_pivot_bena.localEulerAngles.y, remorca_pivot_bena.localEulerAngles.z);
						unloading_harvest_anim = 0;
					}
				} else {
					remorca_pivot_bena.localEulerAngles = new Vector3(remorca_pivot_bena.localEulerAngles.x, remorca_pivot_bena.localEulerAngles.y, Mathf.LerpAngle(remorca_pivot_bena.localEulerAngles.z, -30f, Time.deltaTime*1f));
					remorca_pivot_usa.localEulerAngles = new Vector3(remorca_pivot_usa.localEulerAngles.x, remorca_pivot_usa.localEulerAngles.y, Mathf.LerpAngle(remorca_pivot_usa.localEulerAngles.z, 30f, Time.deltaTime*1f));
					
					//if moved the whole way
					if (Mathf.DeltaAngle(0f, remorca_pivot_bena.localEulerAngles.z)<-29f) {
						remorca_pivot_bena.localEulerAngles = new Vector3(remorca_pivot_bena.localEulerAngles.x, remorca_pivot_bena.localEulerAngles.y, -30f);
						unloading_harvest_anim = 0;
					}
				}
			} else if (unloading_harvest_anim==1) { //mergem la pozitia de inchidere
				//for the left - right way spin
				if (trailer_id==0) {
					remorca_pivot_bena.localEulerAngles = new Vector3(Mathf.LerpAngle(remorca_pivot_bena.localEulerAngles.x, 0f, Time.deltaTime*1f), remorca_pivot_bena.localEulerAngles.y, remorca_pivot_bena.localEulerAngles.z);
					remorca_pivot_usa.localEulerAngles = new Vector3(Mathf.LerpAngle(remorca_pivot_usa.localEulerAngles.x, 0f, Time.deltaTime*1f), remorca_pivot_usa.localEulerAngles.y, remorca_pivot_usa.localEulerAngles.z);
					
					// Closing ends only once the angle wraps just under 360, which means from just
					// below zero; both pivots are then snapped to exactly 0.
					if (remorca_pivot_bena.localEulerAngles.x>359f) {
						remorca_pivot_bena.localEulerAngles = new Vector3(0f, remorca_pivot_bena.localEulerAngles.y, remorca_pivot_bena.localEulerAngles.z);
						remorca_pivot_usa.localEulerAngles = new Vector3(0f, remorca_pivot_usa.localEulerAngles.y, remorca_pivot_usa.localEulerAngles.z);
						unloading_harvest_anim = 0;
					}
					
				//for the back spin
				} else {
					remorca_pivot_bena.localEulerAngles = new Vector3(remorca_pivot_bena.localEulerAngles.x, remorca_pivot_bena.localEulerAngles.y, Mathf.LerpAngle(remorca_pivot_bena.localEulerAngles.z, 0f, Time.deltaTime*1f));
					remorca_pivot_usa.localEulerAngles = new Vector3(remorca_pivot_usa.localEulerAngles.x, remorca_pivot_usa.localEulerAngles.y, Mathf.LerpAngle(remorca_pivot_usa.localEulerAngles.z, 0f, Time.deltaTime*1f));
					
					if (remorca_pivot_bena.localEulerAngles.z>359f) {
						remorca_pivot_bena.localEulerAngles = new Vector3(remorca_pivot_bena.localEulerAngles.x, remorca_pivot_bena.localEulerAngles.y, 0f);
						remorca_pivot_usa.localEulerAngles = new Vector3(remorca_pivot_usa.localEulerAngles.x, remorca_pivot_usa.localEulerAngles.y, 0f);
						unloading_harvest_anim = 0;
					}
				}
			}
		}
		
		// The icon follows the trailer in x and z but keeps its own height.
		if (minimap_icon!=null) minimap_icon.position = new Vector3(transform.position.x, minimap_icon.position.y, transform.position.z);
	}
}
