/*
 * Shows one growth stage of a plant and counts each cut on its farm.
 */
using UnityEngine;

public class Plant : MonoBehaviour
{
	public GameObject[] stages;
	public Farm farm;

	// shown stage, -1 when cut
	[HideInInspector]
	public int current_stage = -1;

	void Start()
	{
		for(int i=0; i<stages.Length; i++)
		{
			if(stages[i].activeSelf)
			{
				current_stage = i;
				break;
			}
		}
	}

	public void SetActivePlant(int stage)
	{
		// Only a switch from a shown stage to -1 counts, so cutting a plant again adds nothing.
		if(stage == -1 && current_stage != -1)
		{
			farm.tot_cu_plants++;
		}
		current_stage = stage;
		for(int i=0; i<stages.Length; i++)
		{
			stages[i].SetActive(i == stage);
		}
	}
}
