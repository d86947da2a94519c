using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game as the example does, in a PlayerPrefs folder of its own.
public abstract class GameRun : IDisposable
{
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameRun()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		// No test reaches the internet: the country lookups go to a closed port on this machine unless a test starts the geo service.
		System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy("http://127.0.0.1:9");
	}

	protected void Start()
	{
		Engine.Reset();
		Host.Start();
	}

	// A second start of the game on the same device (same PlayerPrefs folder).
	protected void Restart()
	{
		PlayerPrefs.Save();
		Start();
	}

	protected static string Run(string line) => Program.Run(line);

	// Presses the active button of that name, as the REPL's `click` does; each step asserts the button was there.
	protected static void Click(params string[] names)
	{
		foreach (string name in names) Assert.Equal("ok", Run("click " + name));
	}

	// One frame with the Escape key pressed.
	protected static void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SetKey(KeyCode.Escape, false);
	}

	// What the game printed (Debug.Log writes to standard output) while the action ran.
	protected static string Logged(Action action)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}

	protected static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
