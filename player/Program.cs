// The start: does Unity's part for the game's scripts. Builds the scene in code (Scene.cs), runs frames of
// 1/60 s and takes the commands of README.md from standard input, one a line.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		PlayerPrefs.FilePath = "prefs.txt";
		WWW.WebFolder = Path.Combine(AppContext.BaseDirectory, "web");
		UnityEngine.Random.seed = 1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--prefs": PlayerPrefs.FilePath = args[i + 1]; break;
				case "--web": WWW.WebFolder = args[i + 1]; break;
				case "--seed": UnityEngine.Random.seed = int.Parse(args[i + 1]); break;
				case "--out": AndroidSocialGate.OutputFolder = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		EngineLoop.LoadLevelHandler = level => Scene.Build();
		Scene.Build();
		Commands commands = new Commands(Console.Out);
		commands.Frame();

		string line;
		while (!EngineLoop.HasQuit && (line = Console.In.ReadLine()) != null)
			commands.Run(line);

		// The end of the input quits as Application.Quit does.
		if (!EngineLoop.HasQuit)
			commands.Run("quit");
		return 0;
	}
}
