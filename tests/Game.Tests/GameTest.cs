using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

// What the tests that play the game share: a data folder of their own, the log that the host prints, and its steps.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own folder and no save
	/// carries between tests.
	/// </summary>
	protected readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> log = new List<string>();

	public virtual void Dispose()
	{
		// The folder is deleted with everything in it. The delete is skipped if the folder was
		// never made.
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	protected void Run(params string[] steps)
	{
		foreach (string step in steps)
			Host.Run(step);
	}

	// What a step such as "screen" or "map" prints.
	protected List<string> Shown(string step)
	{
		int from = log.Count;
		Host.Run(step);
		// The extra one skips the echoed "> step" line that the host logs before the step's
		// output.
		return log.Skip(from + 1).ToList();
	}

	protected List<string> Screen()
	{
		return Shown("screen");
	}

	// The lines logged from the last step that starts with `step` on.
	protected List<string> Since(string step)
	{
		// If no line matches, FindLastIndex gives -1 and Skip(-1) returns the whole log.
		return log.Skip(log.FindLastIndex(l => l.StartsWith("> " + step))).ToList();
	}

	// Plays an example script from the main menu up to its comment that starts with `until` (all of it without), with the
	// saves of the scripts played before.
	protected void Play(string script, string until = null)
	{
		// Only the log is cleared. The data folder is kept, which is how earlier scripts' saves
		// carry over.
		log.Clear();
		Host.Start(data, log.Add);
		foreach (string line in File.ReadLines(Example(script)))
		{
			// The matching comment line is not run, and neither is anything after it.
			if (until != null && line.StartsWith("# " + until))
				return;
			Host.Run(line);
		}
	}

	static string Example(string name)
	{
		string dir = AppContext.BaseDirectory;
		// The search walks up from the test binaries' folder. If no folder up to the root holds
		// the script, GetDirectoryName gives null and Path.Combine throws.
		while (!File.Exists(Path.Combine(dir, "example", name)))
			dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "example", name);
	}
}
