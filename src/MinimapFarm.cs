/*
 * Hides a minimap farm's lock mark when Unlock is called.
 */
using UnityEngine;

public class MinimapFarm : MonoBehaviour
{
	public GameObject lock_mark;

	public void Unlock()
	{
		lock_mark.SetActive(false);
	}
}
