using System;
using System.IO;
using UnityEngine;

// The player's scene built in this process, for tests that call the game's code directly. Each new
// fixture loads the scene again as Application.LoadLevel does (statics of the game stay, as in Unity);
// PlayerPrefs are kept in memory, and what the game prints is captured.
public class GameScene : IDisposable
{
	static bool built;
	public readonly StringWriter Output = new StringWriter();
	public readonly Commands Commands;
	readonly TextWriter console = Console.Out;

	public GameScene()
	{
		Console.SetOut(Output);
		WWW.WebFolder = Path.Combine(AppContext.BaseDirectory, "web");
		Commands = new Commands(Output);
		// A new device: the old scene saves into its own prefs as it goes, the new one starts from none.
		string prefs = Path.Combine(Path.GetTempPath(), "game-scene-" + Guid.NewGuid().ToString("N") + ".txt");
		EngineLoop.LoadLevelHandler = level =>
		{
			if (PlayerPrefs.FilePath != prefs)
				PlayerPrefs.FilePath = prefs;
			Scene.Build();
		};
		if (!built)
		{
			built = true;
			EngineLoop.LoadLevelHandler(0);
		}
		else
		{
			Application.LoadLevel(0);
		}
		Run("wait 2");
	}

	// Runs player commands, "; " or new lines apart, and returns what was printed meanwhile.
	public string Run(string script)
	{
		int start = Output.GetStringBuilder().Length;
		foreach (string line in script.Replace("; ", "\n").Split('\n'))
			Commands.Run(line);
		return Output.ToString().Substring(start);
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
