/*
 * Holds the scene's farms, spawn and rescue points, waypoints and tutorial triggers, and arms one
 * trigger at a time.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
	[HideInInspector]
	public MainGameplay main;

	public Farm[] farms;
	public Transform[] spawnpoints_by_id;
	public Transform[] spawnpoints_new_purchased;
	public Waypoints[] waypoints;
	public Transform[] rescue_points;
	public GameObject[] tutorial_triggers;

	[HideInInspector]
	public bool is_tutorial_active;
	[HideInInspector]
	public int last_tut;

	// Arms tutorial trigger t alone; MainGameplay draws the tutorial line to tutorial_triggers[last_tut].
	public void SetTutorialTrigger(int t)
	{
		// An out-of-range t turns every trigger off, yet it is still stored and the tutorial is
		// still marked active.
		for(int i=0; i<tutorial_triggers.Length; i++)
		{
			tutorial_triggers[i].SetActive(i == t);
		}
		last_tut = t;
		is_tutorial_active = true;
	}
}
