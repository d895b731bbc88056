/*
 * Each physics step pushes the rigidbody against its velocity with drag 0.5 × Cx × Area ×
 * airDensity × speed².
 */
using UnityEngine;

public class AerodynamicResistance : MonoBehaviour {

	private Rigidbody body = null;
	private CarDynamics cardynamics = null;

	public float dragForce = 0;
	public float Cx = 0.3f;
	public float Area = 1.858f;

	void Start (){
		body = GetComponent<Rigidbody>();
		cardynamics = GetComponent<CarDynamics>();
	}

	void FixedUpdate (){
		// Drag is zero near standstill. For example, at 10 m/s with the defaults and density 1.2,
		// drag is about 33.4 N.
		if (body.velocity.sqrMagnitude <= 0.001F) {
			dragForce = 0;
		} else {
			dragForce = (0.5f * Cx * Area * cardynamics.airDensity * (body.velocity.sqrMagnitude));
		}
		body.AddForce(-dragForce * body.velocity.normalized);
	}
}
