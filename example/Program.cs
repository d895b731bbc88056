using System.IO;
using UnityEngine;

// The start: loads the saved game, builds the scene, runs the commands from standard input or from
// the file named as the argument, and saves PlayerPrefs at the end of input, as the engine does on quit.
static class Program
{
	static int Main(string[] args)
	{
		TextReader input = System.Console.In;
		if (args.Length > 0)
		{
			if (!File.Exists(args[0]))
			{
				System.Console.Error.WriteLine("no such file: " + args[0]);
				return 1;
			}
			input = new StreamReader(args[0]);
		}
		string prefs = System.Environment.GetEnvironmentVariable("FARM_PREFS");
		if (string.IsNullOrEmpty(prefs))
			prefs = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "FarmGame", "PlayerPrefs.txt");
		PlayerPrefs.FilePath = prefs;
		PlayerPrefs.Load();

		Scene.Build();
		Commands commands = new Commands(System.Console.Out);
		string line;
		while ((line = input.ReadLine()) != null) commands.Run(line);
		PlayerPrefs.Save();
		return 0;
	}
}
