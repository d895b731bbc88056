/*
 * Drives one pooled traffic car along a waypoint route using its Rigidbody. AI_Traffic spawns the
 * car from the "Traffic" pool and calls Initiate, which resets physics, lights and route state and
 * then sets go so that FixedUpdate starts steering and pushing. Trigger zones the car enters store
 * or clear a traffic light, level crossing, pedestrian crossing or lane. NavigateTowardsWaypoint
 * checks these in turn and zeroes torque while any of them says stop. LateUpdate casts three
 * forward rays, runs the brake, blinker and head lights, and despawns the car when it is unseen
 * and far from the player. KillMe clears the stored references, lowers the spawner's count and
 * returns the instance to the pool.
 */
using UnityEngine;

public class AI_Car : MonoBehaviour {

	public Transform wheel_fl;
	public Transform wheel_fr;
	public Transform wheel_rl;
	public Transform wheel_rr;
	public Transform wheel_rl2;
	public Transform wheel_rr2;
	public Renderer main_renderer;
	public GameObject shadow;
	
	public GameObject trailer;
	public Transform trailer_wheel0;
	public Transform trailer_wheel1;
	public Transform trailer_wheel2;
	public Transform trailer_wheel3;
	
	public Transform[] waypoints;
	private int currentWaypoint = 0;
	
	private float inputSteer = 0;
	private float inputTorque = 0;
	
	private int high_speed_adder = 0;
	
	private bool obstacleL = false;
	private bool obstacleR = false;
	private bool obstacle = false;
	
	/// <summary>
	/// Gate for FixedUpdate. Initiate sets it last and KillMe clears it, so a pooled instance does
	/// nothing between a despawn and its next Initiate.
	/// </summary>
	[HideInInspector]
	public bool go = false;
	
	/// <summary>
	/// Zero means the timer has not started. LateUpdate seeds it on its first run and then uses it
	/// for the 3-second despawn check.
	/// </summary>
	private float lastTime = 0;
	public Transform player;
	public AI_Traffic trafficScript;
	
	private SemaforPart semafor;
	private CaleFerata caleferata;

	public GameObject trecere_pietoni;
	
	public LayerMask myLayerMask;
	public Transform ray_FL;
	public Transform ray_FR;
	public Transform ray_F;

	public bool avoidObs = false;
	
	private bool crashed = false;
	/// <summary>
	/// Speed cap for FixedUpdate. It starts at 12 and is raised to 17 once on highways. After the
	/// car first reaches it, the cap is recomputed from the steering each time the speed hits it.
	/// </summary>
	private float maxSpeed_toSet = 12;
	
	public MeshRenderer car_color;
	
	//Lights
	public bool closed = true;
	
	public bool lights = false;
	public GameObject farL;
	public GameObject farR;
	public GameObject poz_spate0;
	public GameObject poz_spate1;
	
	public GameObject stop0;
	public GameObject stop1;
	
	public GameObject[] blinkers_left;
	public GameObject[] blinkers_right;
	private bool blinking_left = false;
	private bool blinking_right = false;

	/// <summary>
	/// Hazard lights. A collision with a "Car" sets this, and only Initiate clears it. While it is
	/// set, both blinker sets flash and the turn signals are ignored.
	/// </summary>
	private bool avarii = false;
	/// <summary>
	/// Start time of the current blink period, shared by the hazard and turn-signal code in
	/// LateUpdate.
	/// </summary>
	private float last_update_blinkers;
	
	private bool stop_lights = false;
	
	private bool checking_lane;
	private Lane lane;
	
	public bool highway = false;
	public bool hw_speed_set = false;
	
	void Start () {
		// On the lowest device range the shadow object is destroyed outright rather than hidden.
		if(Level.GetDeviceRange() == 0 && shadow != null) Destroy(shadow);
	}
	
	public void Initiate (AI_Traffic m_trafficScript, bool m_closed, Transform[] m_waypoints, int m_currentWaypoint, Transform m_player, bool m_highway, bool m_lightsOn){
		// The centre is lowered from the computed one, so a reused instance is not lowered again.
		GetComponent<Rigidbody>().ResetCenterOfMass();
		GetComponent<Rigidbody>().centerOfMass = new Vector3(GetComponent<Rigidbody>().centerOfMass.x, GetComponent<Rigidbody>().centerOfMass.y-0.4f, GetComponent<Rigidbody>().centerOfMass.z);
		// A reused pooled instance could otherwise keep the motion it had when it was despawned.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		
		crashed = false;
		
		avarii = false;
		blinking_left = false;
		blinking_right = false;
		
		trafficScript = m_trafficScript;
		
		closed = m_closed;
		waypoints = m_waypoints;
		currentWaypoint = m_currentWaypoint;
		player = m_player;
		highway = m_highway;
		hw_speed_set = false;
		
		lights = m_lightsOn;
		
		// The trailer is detached at spawn so it can move on its own. KillMe reparents it before
		// despawning, so the pool stores the car and its trailer together.
		if(trailer != null) trailer.transform.parent = null;
		
		if(car_color != null){
			// The renderer's own material instance is recoloured, so recolouring never touches other
			// cars sharing the original and a reuse makes no new copy.
			car_color.material.color = GetRandomColor();
		}
		
		Lights(lights);
		
		// Both arrays are indexed by the left count, so blinkers_right needs at least as many
		// entries as blinkers_left.
		for(int i=0;i<blinkers_left.Length;i++){
			blinkers_left[i].SetActive(false);
			blinkers_right[i].SetActive(false);
		}
		
		// Set only after every field is reset, so FixedUpdate never runs on the previous spawn's
		// route.
		go = true;
	}
	
	void OnCollisionEnter(Collision col){
		if(col.collider.tag == "Car")
			avarii = true;
	}

	/// <summary>
	/// Dispatches on the trigger's tag. Most branches store the object the car must later wait for,
	/// and NavigateTowardsWaypoint reads those references.
	/// </summary>
	void OnTriggerEnter(Collider other){
		if(other.tag == "semaforOn" || other.tag == "semaforOff"){
			semafor = other.gameObject.GetComponent<SemaforPart>();
		}
		else if(other.tag == "caleferata_stop"){
			// The level-crossing component lives on the trigger's parent, not on the trigger
			// itself.
			caleferata = other.transform.parent.gameObject.GetComponent<CaleFerata>();
		}
		else if(other.tag == "traffic_stop_trecere"){
			trecere_pietoni = other.gameObject;
		}
		else if(other.tag == "traffic_blinkL"){
			blinking_left = true;
			blinking_right = false;
		}
		else if(other.tag == "traffic_blinkR"){
			blinking_left = false;
			blinking_right = true;
		}
		else if(other.tag == "traffic_blinkStop"){
			blinking_left = false;
			blinking_right = false;
			for(int i=0;i<blinkers_left.Length;i++){
				blinkers_left[i].SetActive(false);
				blinkers_right[i].SetActive(false);
			}
		}
		else if(other.tag == "low_speed"){
			high_speed_adder = 0;
		}
		else if(other.tag == "high_speed"){
			high_speed_adder = 7;
		}
		else if(other.tag == "start_lane_check"){
			// Stores the lane the car must wait on. A later "lane_check" trigger drops it, but
			// only while checking_lane is set, so that tag does nothing unless this branch ran
			// first.
			lane = other.gameObject.GetComponent<CheckLane>().lane;
			checking_lane = true;
		}
		else if(other.tag == "lane_check" && checking_lane){
			checking_lane = false;
			lane = null;
		}
	}
	
	void OnTriggerExit(Collider other){
		if(other.tag == "semaforOn" || other.tag == "semaforOff"){
			semafor = null;
		}
		// Leaving either crossing trigger drops the crossing, so the car stops waiting even if the
		// barrier is still down.
		if(other.tag == "caleferata_stop" || other.tag == "caleferata_go"){
			caleferata = null;
		}
		if(other.tag == "traffic_stop_trecere"){
			trecere_pietoni = null;
		}
		else if(other.tag == "lane_check"){
			lane = null;
		}
	}
	
	/// <summary>
	/// Casts three 6-unit rays against myLayerMask. A hit while the car is moving sets that ray's
	/// flag and blends the velocity toward zero by deltaTime*2.5 per hit. At 60 fps that removes
	/// about 4% per hitting ray per frame, and hits from several rays compound. With the car
	/// stationary a hit leaves the flag false, so the forward force in FixedUpdate can start it
	/// again.
	/// </summary>
	void CheckInFront(){
		Vector3 fwd = ray_F.TransformDirection(Vector3.forward);
		float distance = 6;
		if(Physics.Raycast(ray_F.position, fwd, distance, myLayerMask)){
			if(GetComponent<Rigidbody>().velocity.magnitude > 0){
				obstacle = true;
				GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0, Time.deltaTime*2.5f);
			}
			else{
				obstacle = false;
			}
		}
		else{
			obstacle = false;
		}
		
		Debug.DrawRay(ray_F.position, fwd * distance, Color.green);
		
		//LEFT ray
		Vector3 fwd2 = ray_FL.TransformDirection(Vector3.forward);
		float distance2 = 6;
		if(Physics.Raycast(ray_FL.position, fwd2, distance2, myLayerMask)){
			if(GetComponent<Rigidbody>().velocity.magnitude > 0){
				obstacleL = true;
				GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0, Time.deltaTime*2.5f);
			}
			else{
				obstacleL = false;
			}
		}
		else{
			obstacleL = false;
		}
		
		Debug.DrawRay(ray_FL.position, fwd2 * distance2, Color.green);
		
		
		//RIGHT ray
		
		Vector3 fwd3 = ray_FR.TransformDirection(Vector3.forward);
		float distance3 = 6;
		if(Physics.Raycast(ray_FR.position, fwd3, distance3, myLayerMask)){
			if(GetComponent<Rigidbody>().velocity.magnitude > 0){
				obstacleR = true;
				GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0, Time.deltaTime*2.5f);
			}
			else{
				obstacleR = false;
			}
		}
		else{
			obstacleR = false;
		}
		
		Debug.DrawRay(ray_FR.position, fwd3 * distance3, Color.green);
		
		
		// Brake lights show whenever any of the three rays reported an obstacle this frame.
		if(obstacle || obstacleL || obstacleR) StopLights(true);
		else StopLights(false);
		
	}
	
	public void Lights(bool on){
		lights = on;
		
		farL.SetActive(on);
		farR.SetActive(on);
		poz_spate0.SetActive(on);
		poz_spate1.SetActive(on);
	}
	
	private void StopLights(bool on){
		stop0.SetActive(on);
		stop1.SetActive(on);
	}

	/// <summary>
	/// CheckInFront runs before the player check, so ray braking and brake lights keep working even
	/// with no player assigned.
	/// </summary>
	void LateUpdate () {
		if(MainGameplay.paused == true) return;
		
		CheckInFront();
		
		if(player == null) return;
		
		if(lastTime == 0) lastTime = Time.time;
		
		// Each blink period is 0.75 s. The lights are off for the first 0.35 s and on until 0.75
		// s, when the period restarts. For example, 0.2 s in they are off, 0.5 s in they are on,
		// and at 0.75 s last_update_blinkers moves to now.
		if(avarii){
			if(Time.time - last_update_blinkers > 0.35f){
				for(int i=0;i<blinkers_left.Length;i++){
					blinkers_left[i].SetActive(true);
					blinkers_right[i].SetActive(true);
				}
			}
			else{
				for(int i=0;i<blinkers_left.Length;i++){
					blinkers_left[i].SetActive(false);
					blinkers_right[i].SetActive(false);
				}
			}
		
			if(Time.time - last_update_blinkers >= 0.75f){
				last_update_blinkers = Time.time;
			}
			
		}
		else if(blinking_left){
			
			if(Time.time - last_update_blinkers > 0.35f){
				for(int i=0;i<blinkers_left.Length;i++){
					blinkers_left[i].SetActive(true);
				}
			}
			else{
				for(int i=0;i<blinkers_left.Length;i++){
					blinkers_left[i].SetActive(false);
				}
			}
		
			if(Time.time - last_update_blinkers >= 0.75f){
				last_update_blinkers = Time.time;
			}
		}
		else if(blinking_right){
			if(Time.time - last_update_blinkers > 0.35f){
				for(int i=0;i<blinkers_right.Length;i++){
					blinkers_right[i].SetActive(true);
				}
			}
			else{
				for(int i=0;i<blinkers_right.Length;i++){
					blinkers_right[i].SetActive(false);
				}
			}
		
			if(Time.time - last_update_blinkers >= 0.75f){
				last_update_blinkers = Time.time;
			}
		}
		
		// Checked at most every 3 seconds. The car despawns only when its main renderer is seen by
		// no camera and it is more than 120 units from the player.
		if(Time.time - lastTime > 3){
			lastTime = Time.time;
			
			if(!main_renderer.isVisible && Vector3.Distance(player.transform.position, transform.position) > 120){
				KillMe();
			}
		}
		
		
		// Headlights come on when the sky cycle's hour is above 0 and below 7, or above 19. At
		// hour 0 and from 7 to 19 they are off. This overrides the lightsOn value given to
		// Initiate.
		if(trafficScript.main.sky_script.Cycle.Hour > 0 && trafficScript.main.sky_script.Cycle.Hour < 7) Lights(true);
		else if(trafficScript.main.sky_script.Cycle.Hour > 19) Lights(true);
		else Lights(false);
		
	}
	
	void FixedUpdate () {
		if(go == false) return;
		if(MainGameplay.paused == true) return;
		
		//Highway maxspeed
		if(highway && !hw_speed_set){
			maxSpeed_toSet = 17;
			hw_speed_set = true;
		}
		
		//SpeedLimit
		if(GetComponent<Rigidbody>().velocity.magnitude >= maxSpeed_toSet){
			Vector3 tempV = GetComponent<Rigidbody>().velocity.normalized;
			
			maxSpeed_toSet = Mathf.Max(0f, 9 - Mathf.Abs(inputSteer)*9/10f*2.5f);
			
			float d = 0.5f;
			
			if(maxSpeed_toSet > 0){
				if(maxSpeed_toSet > GetComponent<Rigidbody>().velocity.magnitude){
					d = 5;
				}
				
				tempV *= Mathf.Lerp(GetComponent<Rigidbody>().velocity.magnitude, maxSpeed_toSet, d);
			}
			
			GetComponent<Rigidbody>().velocity = tempV;
		}
		
		// Runs before rotation and force, so both use this step's steering and torque.
		NavigateTowardsWaypoint();
		
		if(!avoidObs){
			// inputSteer is applied directly as degrees of yaw per physics step.
			transform.Rotate(0,inputSteer,0);
		}
		
		if(!crashed){
			if(!obstacle && !obstacleL && !obstacleR){
				// A VelocityChange of 0.4·inputTorque·cap per step. A cap of 12 adds 4.8 units/s
				// each step, which is what the speed-limit block above holds back.
				Vector3 relativeForce = Vector3.forward * inputTorque * 4;

				GetComponent<Rigidbody>().AddRelativeForce(relativeForce * (maxSpeed_toSet * 0.1f) , ForceMode.VelocityChange);
			}
		}
		
		if(!crashed){
			// eulerAngles reports values in 0–360, so a roll between 30 and 330 (or 300) degrees
			// means the car is tipped. These blocks rewrite pitch or roll while keeping the yaw.
			if(transform.eulerAngles.z > 30){
				if(transform.eulerAngles.z < 330){
					transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,transform.eulerAngles.z);
				}
			}
			
			if(transform.eulerAngles.z < -30){
				if(transform.eulerAngles.z > -330){
					transform.eulerAngles = new Vector3(0,transform.eulerAngles.y,transform.eulerAngles.z);
				}
			}
			
			if(transform.eulerAngles.z > 30){
				if(transform.eulerAngles.z < 300){
					transform.eulerAngles = new Vector3(transform.eulerAngles.x,transform.eulerAngles.y,0);
				}
			}
		}
		
		// Wheel spin is visual only and skipped with no player or beyond 40 units from it. It turns
		// 4.5 degrees per unit of speed per step.
		if(player != null && Vector3.Distance(player.transform.position, transform.position) < 40){
			wheel_fl.Rotate(new Vector3(GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			wheel_fr.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			wheel_rl.Rotate(new Vector3(GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			wheel_rr.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			
			if(wheel_rl2 != null){
				wheel_rl2.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
				wheel_rr2.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			}
			
			if(trailer != null){
				trailer_wheel0.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
				trailer_wheel1.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
				trailer_wheel2.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
				trailer_wheel3.Rotate(new Vector3(-GetComponent<Rigidbody>().velocity.magnitude*4.5f, 0, 0));
			}
		}
	}

	/// <summary>
	/// Steers toward the current waypoint and decides torque from the stop sources, checked in this
	/// order: traffic light, level crossing, pedestrian crossing, lane, then the rays. Only the
	/// first stored source is consulted in each step.
	/// </summary>
	void NavigateTowardsWaypoint(){
		Vector3 relativeVector = new Vector3();
		
		if(waypoints != null && currentWaypoint < waypoints.Length){
			// The target is taken at the car's own height, so height differences affect neither
			// the steering nor the 1-unit arrival test.
			relativeVector = transform.InverseTransformPoint(waypoints[currentWaypoint].position.x, transform.position.y, waypoints[currentWaypoint].position.z);
		}
		else{
			return;
		}
		// x divided by the distance is the sine of the bearing, so steering runs from −5 to 5. A
		// waypoint directly to the right gives 5, and one straight ahead gives 0.
		inputSteer = relativeVector.x / relativeVector.magnitude * 5;
		
		//semafor
		if(semafor != null){
			if(semafor.isOn == false){
				// A stopped car skips the braking. The target speed of 0.0001 rather than zero
				// keeps a direction in the velocity. The blend factor deltaTime*6.5 is about 13%
				// per step with a 0.02 s physics step.
				if(GetComponent<Rigidbody>().velocity.magnitude > 0){
					inputSteer = 0;
					inputTorque = 0;
					
					GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0.0001f, Time.deltaTime*6.5f);
				}
			}
			else{
				// Dropping the light on green means the car will not stop for it again unless it
				// re-enters the trigger.
				inputTorque = 1;
				semafor = null;
			}
		}
		//caleferata
		else if(caleferata != null){
			if(caleferata.traffic_go == false){
				if(GetComponent<Rigidbody>().velocity.magnitude > 0){
					inputSteer = 0;
					inputTorque = 0;
					
					GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0.0001f, Time.deltaTime*6.5f);
				}
			}
			else{
				inputTorque = 1;
				caleferata = null;
			}
		}
		//trecere
		else if(trecere_pietoni != null){
			// An active crossing object means the car must wait. Once it is inactive, the car
			// drives on and forgets the crossing.
			if(trecere_pietoni.activeInHierarchy == true){
				if(GetComponent<Rigidbody>().velocity.magnitude > 0){
					inputSteer = 0;
					inputTorque = 0;
					
					GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0.0001f, Time.deltaTime*6.5f);
				}
			}
			else{
				inputTorque = 1;
				trecere_pietoni = null;
			}
		}
		//lane
		else if(lane != null){
			// Unlike the other stop sources, an occupied lane brakes and zeroes steering even when
			// the car is already still.
			if(lane.occupied){
				inputSteer = 0;
				inputTorque = 0;
				GetComponent<Rigidbody>().velocity =  Vector3.Lerp(GetComponent<Rigidbody>().velocity, GetComponent<Rigidbody>().velocity.normalized*0.0001f, Time.deltaTime*6.5f);
			}
			else{
				inputTorque = 1;
				lane = null;
			}
		}
		//semafor and moving objects
		else if(obstacleL || obstacleR || obstacle){
			inputTorque = 0;
		}
		else{
			inputTorque = 1;
		}
		
		//Update which waypoint to target as we reach each one
		if(relativeVector.magnitude < 1){
			currentWaypoint++;
			if(currentWaypoint >= waypoints.Length){
				if(closed){
					currentWaypoint = 0;
				}
				else{
					KillMe();
				}
			}
		}
	}
	
	/// <summary>
	/// Resets the car and returns it to the pool. DecreaseCars runs before the despawn so the
	/// spawner's count drops as soon as the car leaves traffic.
	/// </summary>
	void KillMe(){
		GetComponent<Rigidbody>().velocity = Vector3.zero;
		GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		
		semafor = null;
		lane = null;
		trecere_pietoni = null;
		caleferata = null;
		
		if(trailer != null){
			trailer.transform.parent = transform;
		}
		
		trafficScript.DecreaseCars();
		
		go = false;
		
		// The car goes back to the "Traffic" pool instead of being destroyed, so a later Spawn can
		// reuse it through Initiate.
		PathologicalGames.PoolManager.Pools["Traffic"].Despawn(transform);
	}
	
	private Color GetRandomColor(){
		// Random.Range with int arguments excludes the upper bound, so rand is 0 to 9 and each of
		// the ten colours is equally likely.
		int rand = Random.Range(0,10);
		
		Color colorR = new Color(0.1f, 0.1f, 0.1f);
		
		switch(rand){
			case 0: 
				colorR = new Color(0.98f, 0.075f, 0.075f); 
				break;
			case 1: 
				colorR = new Color(0.275f, 0.486f, 0.98f);
				break;
			case 2: 
				colorR = new Color(0.961f, 0.898f, 0.722f);
				break;
			case 3: 
				colorR = new Color(0.851f, 0.961f, 0.722f); 
				break;
			case 4: 
				colorR = new Color(0.722f, 0.961f, 0.918f);
				break;
			case 5: 
				colorR = new Color(0.541f, 0.486f, 0.431f);
				break;
			case 6: 
				colorR = new Color(0.941f, 0.941f, 0.941f); 
				break;
			case 7: 
				colorR = new Color(0.09f, 0.09f, 0.09f);
				break;
			case 8: 
				colorR = new Color(0.859f, 0.059f, 0.029f);
				break;
			case 9: 
				colorR = new Color(0.549f, 0.549f, 0.549f);
				break;
			default:
				break;
		}
		
		return colorR;
	}
}
