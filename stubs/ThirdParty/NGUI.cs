// Stand-in for the NGUI UI widgets: only the members the game's scripts call.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}
