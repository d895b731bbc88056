/*
 * Spawns and counts traffic cars, taking them from the "Traffic" pool at waypoints that lie in a
 * distance band from the truck. Go or GoMenu set the band, car limit, route looping and
 * headlights, and load the route from the container's children. LateUpdate then starts MyUpdate
 * every 2 seconds. MyUpdate scans the waypoints and calls Spawn where the band, a random direction
 * test and a free-space check pass. Spawn raises totalCars and hands each AI_Car this script, the
 * route and a start index, and the car calls DecreaseCars when it despawns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_Traffic : MonoBehaviour {
	
	public MainGameplay main;
	public GameObject waypointContainer;
	public GameObject truck;
	public Transform[] waypoints;

	int totalCars = 0;
	
	Transform[] possibleWaypoints;
	int[] pWNumber;
	int pCounter = 0;
	Transform[] lastWaypoints;
	int lCounter = 0;
	
	private bool highway = false;
	
	bool main_menu = false;
	
	bool headlights_on = false;
	
	int maxCars = 2;
	float minimumDistance = 200;
	float maximumDistance = 350;
	
	/// <summary>
	/// Must run before main.go is set, because MyUpdate reads the waypoints and truck assigned
	/// here. On highways the band is forced to 200–350 regardless of minDist and maxDist.
	/// </summary>
	public void Go(GameObject m_waypointContainer, GameObject m_truck, float minDist, float maxDist, bool closed, bool hw, int mcars, bool mm, bool lights_on){
		waypointContainer = m_waypointContainer;
		truck = m_truck;
		
		closedTrack = closed;
		
		GetWaypoints();
		
		possibleWaypoints = new Transform[3];
		lastWaypoints = new Transform[3];
		pWNumber = new int[3];

		minimumDistance = minDist;
		maximumDistance = maxDist;
		maxCars = mcars;

		main_menu = mm;
		
		headlights_on = lights_on;

		if(hw){
			minimumDistance = 200;
			maximumDistance = 350;
		}
		highway = hw;
	}
	
	/// <summary>
	/// Same setup as Go, but it keeps the current waypointContainer and truck, which must already
	/// be assigned because GetWaypoints reads the container.
	/// </summary>
	public void GoMenu(float minDist, float maxDist, bool closed, bool hw, int mcars, bool mm, bool lights_on){
		closedTrack = closed;
		
		GetWaypoints();
		
		possibleWaypoints = new Transform[3];
		lastWaypoints = new Transform[3];
		pWNumber = new int[3];

		minimumDistance = minDist;
		maximumDistance = maxDist;
		maxCars = mcars;

		main_menu = mm;
		
		headlights_on = lights_on;

		if(hw){
			minimumDistance = 200;
			maximumDistance = 350;
		}
		highway = hw;
	}
	
	/// <summary>
	/// Compares by position against only the first pCounter entries of possibleWaypoints.
	/// </summary>
	bool IsNotChoosen(Vector3 wayp){
		bool isNC = true;
		if(pCounter > 0){
			for(int i=0;i<pCounter;i++){
				if(wayp == possibleWaypoints[i].position){
					isNC = false;
				}
			}
		}
		return isNC;
	}
	
	bool IsNotLast(Transform wayp){
		bool isNC = true;
		for(int i=0;i<lastWaypoints.Length;i++){
			if(wayp == lastWaypoints[i]){
				isNC = false;
			}
		}
		return isNC;
	}
	float last_update = 0;
	/// <summary>
	/// At most one spawn scan starts per 2 seconds.
	/// </summary>
	void LateUpdate () {
		if(Time.time - last_update > 2){
			StartCoroutine(MyUpdate());
			last_update = Time.time;
		}
	}
	
	/// <summary>
	/// Same scan as MyUpdate but with a fixed band of 15 to 50 units instead of the configured
	/// distances.
	/// </summary>
	void SpawnAroundPlayer(){
		for(int i=0; i<waypoints.Length && totalCars <= maxCars;i++){
			Transform cWaypoint = waypoints[i];
			
			int cWaypoint_Next;
			
			// The last waypoint pairs with the first, treating the route as a loop for the
			// heading.
			if(i + 1 <= waypoints.Length-1)
				cWaypoint_Next = i+1;
			else
				cWaypoint_Next = 0;
				
			
			if(cWaypoint != null && waypoints[cWaypoint_Next] != null){
				
				float distance = Vector3.Distance(truck.transform.position, cWaypoint.position);
				float distance_Next = Vector3.Distance(truck.transform.position, waypoints[cWaypoint_Next].position);
			
				// The random swap makes d1 > d2 mean either "the next waypoint is farther from the
				// truck" or "the current one is farther", each with 50% chance. Each candidate
				// therefore passes for one of the two directions relative to the truck.
				int rnd = Random.Range(0,2);
				
				float d1;
				float d2;
				
				if(rnd == 0){
					d1 = distance_Next;
					d2 = distance;
				}
				else{
					d1 = distance;
					d2 = distance_Next;
				}
			
				if(distance > 15 && distance < 50 && d1 > d2)
				{
					if(CheckSomethingNear(cWaypoint)){
						continue;
					}
					else{
						Spawn(cWaypoint, cWaypoint_Next);
					}
				}
			}
		}
	}
	
	IEnumerator MyUpdate(){

			if(main.go == true && !MainGameplay.paused){
				
				if(totalCars <= maxCars && main.go == true){
					// Spawning continues while totalCars is at most maxCars, so with maxCars 2 the
					// count can reach 3.
					for(int i=0; i<waypoints.Length && totalCars <= maxCars;i++){
						Transform cWaypoint = waypoints[i];
						
						int cWaypoint_Next;
						
						if(i + 1 <= waypoints.Length-1)
							cWaypoint_Next = i+1;
						else
							cWaypoint_Next = 0;
						
						if(cWaypoint != null && waypoints[cWaypoint_Next] != null){
							
							float distance = Vector3.Distance(truck.transform.position, cWaypoint.position);
							float distance_Next = Vector3.Distance(truck.transform.position, waypoints[cWaypoint_Next].position);
						
							int rnd = Random.Range(0,2);
							
							float d1;
							float d2;
							
							if(rnd == 0){
								d1 = distance_Next;
								d2 = distance;
							}
							else{
								d1 = distance;
								d2 = distance_Next;
							}
						
							if(distance > minimumDistance && distance < maximumDistance && d1 > d2)
							{
								if(CheckSomethingNear(cWaypoint)){
									continue;
								}
								else{
									Spawn(cWaypoint, cWaypoint_Next);
								}
							}
						}
					}
				}
				
				// The whole scan runs in the frame StartCoroutine is called; this yield only ends
				// the coroutine.
				yield return null;
			}
	}
	
	/// <summary>
	/// True when any collider tagged "Traffic" lies within 15 units of the waypoint.
	/// </summary>
	bool CheckSomethingNear(Transform w){
		bool check = false;
		Collider[] hits = Physics.OverlapSphere(w.position, 15);
		for(int j = 0; j < hits.Length; j++){
			if (hits[j].tag == "Traffic"){
				check = true;
			}
		}
		return check;
	}
	
	public void DecreaseCars(){
		totalCars--;
	}
	
	void Spawn (Transform pos, int next_waypoint) {
		if(pos == null){return;}

		totalCars++;
		// Turns the waypoint transform itself toward the next waypoint, so its rotation serves as
		// the spawned car's heading.
		pos.LookAt(waypoints[next_waypoint]);
		
		int n = 8;
		if(waypointContainer.GetComponent<Waypoints>().AllowTrucks){
			n = 8;
		}
		
		// Picks a prefab named "traffic0" to "traffic7", since the upper bound 8 is excluded.
		int rnd = Random.Range(0, n);
		
		GameObject temp = PathologicalGames.PoolManager.Pools["Traffic"].Spawn("traffic"+rnd, pos.position, pos.rotation).gameObject;
		
		AI_Car temp_script = temp.GetComponent<AI_Car>();
		
		temp_script.Initiate(this, closedTrack, waypoints, next_waypoint, truck.transform, highway, headlights_on);
	}
	
	
	bool closedTrack = true;
	
	/// <summary>
	/// Returns a reversed copy and leaves the input array unchanged.
	/// </summary>
	public Transform[] InvertWaypoints(Transform[] w){
		Transform[] temp = new Transform[w.Length];
		
		int k = 0;
		for (int i = w.Length - 1; i >= 0; i--){
			temp[k] = w[i];
			k++;
		}
		return temp;
	}
	
	void GetWaypoints(){
		waypoints = GetAllChildren(waypointContainer.transform);
	}
	
	/// <summary>
	/// Collects only direct children, in hierarchy order. That order is the route order used by
	/// Spawn and AI_Car.
	/// </summary>
	Transform[] GetAllChildren(Transform t){
		Transform[] tchildren = new Transform[t.childCount];
		int i = 0;
		foreach (Transform child in t){tchildren[i++] = child;}
		return tchildren;
	}
}
