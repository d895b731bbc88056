/*
 * Holds route settings: closed, highway, truck access and max_cars, which defaults to 3.
 */
using UnityEngine;

public class Waypoints : MonoBehaviour {
	public bool closed = false;
	public bool Highway = false;
	public bool AllowTrucks = false;
	public int max_cars = 3;
}
