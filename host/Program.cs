/*
 * Reads the command-line options, then drives one Player run: build it with the input script, load
 * the scene (the first registered one if none is given), run frames for the given seconds, save
 * prefs, and print the dump if asked. Any unrecognised argument prints usage and returns 2 before
 * anything runs.
 */
using System;
using System.Globalization;

/// <summary>
/// The start: dotnet run --project host -- [--scene NAME] [--seconds N] [--input "T ACTION ARGS; ..."] [--dump] [--seed N]
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		string scene = null, input = null;
		float seconds = 5f;
		bool dump = false;
		for (int i = 0; i < args.Length; i++) {
			switch (args[i]) {
			case "--scene": scene = args[++i]; break;
			// Parsed with the invariant culture, so "2.5" means two and a half seconds whatever
			// the machine's locale.
			case "--seconds": seconds = float.Parse(args[++i], CultureInfo.InvariantCulture); break;
			case "--input": input = args[++i]; break;
			case "--dump": dump = true; break;
			case "--seed": UnityEngine.Random.seed = int.Parse(args[++i]); break;
			default:
				Console.Error.WriteLine("usage: host [--scene NAME] [--seconds N] [--input \"T ACTION ARGS; ...\"] [--dump] [--seed N]");
				return 2;
			}
		}
		Player player = new Player(input);
		player.Start(scene);
		player.Run(seconds);
		// Saves prefs before the dump, as quitting the app would.
		player.Quit();
		if (dump) foreach (string line in player.Dump()) Console.WriteLine(line);
		return 0;
	}
}
