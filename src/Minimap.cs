using UnityEngine;
using System.Collections.Generic;

public class Minimap : MonoBehaviour
{
	public List<Transform> vehicles = new List<Transform>();
	public Transform vehicles_parent;
	public MinimapFarm[] minimap_farms;

	public float icon_scale_small = 1f;
	public float icon_scale_big = 6f;

	// 0: small follow map, 1: whole map (its camera is about six times wider)
	public void Zoom(int z)
	{
		float s = (z == 0) ? icon_scale_small : icon_scale_big;
		for(int i=0; i<vehicles.Count; i++)
		{
			vehicles[i].localScale = new Vector3(s, s, s);
		}
	}
}
