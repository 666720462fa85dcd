// The host program: plays Unity's part. It builds the scenes, runs the frame loop on an input script and prints the log.
using System;
using System.IO;

public static class Program
{
	public static int Main(string[] args)
	{
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string data = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "dungeon-crawler-data");
		Host.Start(data, Console.WriteLine);
		string line;
		while (!UnityEngine.Engine.quit && (line = input.ReadLine()) != null)
		{
			Host.Run(line);
		}
		Console.WriteLine(UnityEngine.Engine.quit ? "The game has quit." : "End of script.");
		return 0;
	}
}
