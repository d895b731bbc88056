/*
 * Holds a reference to a Lane for other scripts to read.
 */
using UnityEngine;

public class CheckLane : MonoBehaviour {

	public Lane lane;


}
