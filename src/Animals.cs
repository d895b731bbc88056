/*
 * Loads the saved milk, egg and cheese counts when it awakes.
 */
using UnityEngine;

public class Animals : MonoBehaviour
{
	public int milk;
	public int egs;
	public int cheese;

	void Awake()
	{
		milk = Level.GetMilk();
		egs = Level.GetEggs();
		cheese = Level.GetCheese();
	}
}
