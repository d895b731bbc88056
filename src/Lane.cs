/*
 * Carries a public occupied flag, false by default, for other scripts.
 */
using UnityEngine;

public class Lane : MonoBehaviour {

	public bool occupied = false;

}
