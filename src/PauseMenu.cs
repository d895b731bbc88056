/*
 * Shows one pause panel at a time and fills the money and total-play-time labels.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public MainGameplay main;
	public GameObject[] panels;
	public UILabel val_money;
	public UILabel val_total_time;

	public void SetPanel(int p)
	{
		for(int i=0; i<panels.Length; i++)
		{
			panels[i].SetActive(i == p);
		}
	}

	public void RefreshStats()
	{
		// The "#,###" format turns zero into an empty string.
		val_money.text = main.money.ToString("#,###");
		// total play time saved so far, h:mm:ss
		int t = Level.GetTotalTime();
		// For example, 3725 seconds gives 1:02:05.
		val_total_time.text = (t / 3600).ToString() + ":" + (t / 60 % 60).ToString("00") + ":" + (t % 60).ToString("00");
	}
}
