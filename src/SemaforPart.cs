/*
 * Switches one signal head between red, green and yellow by toggling its light arrays and
 * retagging its collider. Red is tagged semaforOff and the other states semaforOn, so code reading
 * the tag treats yellow like green.
 */
using UnityEngine;

public class SemaforPart : MonoBehaviour {
	public VehicleLight[] greens;
	public VehicleLight[] yellows;
	public VehicleLight[] reds;
	public bool isOn;


	public void SetRed () {
		isOn = false;
		
		for(int i=0; i < greens.Length; i++) {
			greens[i].TurnLight( false );
		}
		
		for(int i=0; i < reds.Length; i++) {
			reds[i].TurnLight( true );
		}
		
		for(int i=0; i < yellows.Length; i++) {
			yellows[i].TurnLight( false );
		}

		// This needs a Collider on the same object, because the tag is what marks red.
		GetComponent<Collider>().tag = "semaforOff";
	}
	
	/// <summary>
	/// Sets the green.
	/// </summary>
	public void SetGreen () {
		isOn = true;
		
		for(int i=0; i < greens.Length; i++) {
			greens[i].TurnLight( true );
		}
		
		for(int i=0; i < reds.Length; i++) {
			reds[i].TurnLight( false );
		}
		
		for(int i=0; i < yellows.Length; i++) {
			yellows[i].TurnLight( false );
		}

		GetComponent<Collider>().tag = "semaforOn";
	}

	/// <summary>
	/// Sets the yellow.
	/// </summary>
	public void SetYellow () {
		// Yellow keeps isOn true, so it still counts as on, just like green.
		isOn = true;
		
		for(int i=0; i < greens.Length; i++) {
			greens[i].TurnLight( false );
		}
		
		for(int i=0; i < reds.Length; i++) {
			reds[i].TurnLight( false );
		}
		
		for(int i=0; i < yellows.Length; i++) {
			yellows[i].TurnLight( true );
		}

		GetComponent<Collider>().tag = "semaforOn";
	}
}
