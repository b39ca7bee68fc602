using System;
using System.Diagnostics;
using System.IO;

// Runs the player (the program's start) as its own process on a typed script, as a user would, with its
// prefs in a folder of the test's own.
public sealed class PlayerRun : IDisposable
{
	public readonly string Folder = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));

	public PlayerRun()
	{
		Directory.CreateDirectory(Folder);
	}

	public string Prefs { get { return Path.Combine(Folder, "prefs.txt"); } }

	public string Run(string script, params string[] options)
	{
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = Folder };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
		start.ArgumentList.Add("--prefs");
		start.ArgumentList.Add(Prefs);
		start.ArgumentList.Add("--out");
		start.ArgumentList.Add(Folder);
		foreach (string option in options)
			start.ArgumentList.Add(option);
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(script.Replace("; ", "\n"));
			process.StandardInput.Close();
			string error = process.StandardError.ReadToEndAsync().Result;
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output + error;
		}
	}

	public void Dispose()
	{
		Directory.Delete(Folder, true);
	}
}
