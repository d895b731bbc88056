/*
 * Switches a light's look on or off. Interior lights only recolour the renderer's material. Other
 * lights swap between matOn and matOff, using two slots when doubleMat is set and leaving the
 * material alone for halos, and they toggle every flare when has_flares is set.
 */
using UnityEngine;

public class VehicleLight : MonoBehaviour
{
	public Material matOn;

	public Material matOff;

	public bool doubleMat;

	public bool has_flares;

	public bool halo;

	public GameObject[] flares;

	public bool interior_light;

	public Color interior_color_normal = new Color(0.1f, 0.1f, 0.1f);

	public Color interior_color_on = new Color(0.1f, 0.1f, 0.1f);

	public void TurnLight(bool on)
	{
		if (interior_light)
		{
			if (on)
			{
				GetComponent<Renderer>().material.color = interior_color_on;
			}
			else
			{
				GetComponent<Renderer>().material.color = interior_color_normal;
			}
		}
		else
		{
			if (doubleMat)
			{
				// The renderer gets a new two-slot array with the same material in both slots.
				Material[] materials = new Material[2];
				if (on)
				{
					for (int i = 0; i < materials.Length; i++)
					{
						materials[i] = matOn;
					}
				}
				else
				{
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = matOff;
					}
				}
				GetComponent<MeshRenderer>().materials = materials;
			}
			else if (!halo)
			{
				if (on)
				{
					GetComponent<MeshRenderer>().material = matOn;
				}
				else
				{
					GetComponent<MeshRenderer>().material = matOff;
				}
			}
			// Flares are toggled for every non-interior light, whatever doubleMat or halo is set
			// to.
			if (has_flares)
			{
				for (int k = 0; k < flares.Length; k++)
				{
					if (on)
					{
						flares[k].SetActive(true);
					}
					else
					{
						flares[k].SetActive(false);
					}
				}
			}
		}
	}
}
