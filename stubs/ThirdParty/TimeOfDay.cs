// Stand-in for the Time of Day sky package (TOD_Sky, TOD_Weather): only the members the game's scripts call.
// Plain: the hour moves only when set.
using UnityEngine;

public class TOD_CycleParameters
{
	public float Hour = 12f;
}

public class TOD_Sky : MonoBehaviour
{
	public TOD_CycleParameters Cycle = new TOD_CycleParameters();
}

public class TOD_Weather : MonoBehaviour
{
}
