// Drives the example's scene for the tests, as the start does with its commands.
using System.IO;
using UnityEngine;

static class Play
{
	public static MainGameplay main;
	static StringWriter output;
	static Commands commands;

	// A new game: no saved preferences, the example's scene after its first frame.
	public static MainGameplay New()
	{
		PlayerPrefs.FilePath = null;
		PlayerPrefs.DeleteAll();
		Random.InitState(1);
		return Start();
	}

	// A start on the saved preferences as they are.
	public static MainGameplay Start()
	{
		main = Scene.Build();
		output = new StringWriter();
		commands = new Commands(output);
		return main;
	}

	// Runs command lines and returns what they printed.
	public static string Do(params string[] lines)
	{
		int from = output.GetStringBuilder().Length;
		foreach (string line in lines) commands.Run(line);
		return output.ToString().Substring(from);
	}

	public static Vehicle Driven => main.vehicles[main.curr_driving_vehicle];
}
