/*
 * Holds data only: a WheelCollider reference and a rotation value.
 */
using UnityEngine;

public class AI_Wheel : MonoBehaviour {
	
	public WheelCollider CorrespondingCollider;
	public float RotationValue = 0;

}
