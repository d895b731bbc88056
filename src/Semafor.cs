/*
 * Cycles traffic lights so that one part is green and the rest are red. After greenTime minus 2
 * whole seconds the green part turns yellow, and at greenTime the next part in the array turns
 * green.
 */
using UnityEngine;

public class Semafor : MonoBehaviour {
	public SemaforPart[] semafoare;
	int semOn = 0;
	int startTime;
	int passedSeconds;
	int greenTime = 11;


	public void Start () {
		semOn = 0;
		ChangeLights();
		startTime = (int)Time.time;
	}

	public void LateUpdate () {
		passedSeconds = (int)Time.time - startTime;

		if(passedSeconds == greenTime - 2)
		{
			semafoare[semOn].SetYellow();
		}
		else if(passedSeconds == greenTime)
		{
			startTime = (int)Time.time;
			semOn = (semOn + 1) % semafoare.Length;
			ChangeLights();
		}
	}

	public void ChangeLights () {
		for(int i=0; i < semafoare.Length; i++)
		{
			if(semOn == i)
			{
				semafoare[i].SetGreen();
			}
			else
			{
				semafoare[i].SetRed();
			}
		}
	}
}
