/*
 * Shows or hides a point's marker object.
 */
using UnityEngine;

public class Point : MonoBehaviour
{
	public GameObject marker;

	public void Hide()
	{
		marker.SetActive(false);
	}

	public void Unhide()
	{
		marker.SetActive(true);
	}
}
