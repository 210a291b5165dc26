/*
 * Drives the game host from text. Main takes an optional --data folder, loads the scene, wraps it
 * in a Player and reads commands line by line, passing each split line to Run. Run makes one
 * Player call per command and returns false only for quit. The loop also ends on an engine quit
 * request or at the end of input, and Engine.Quit follows in every case.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The start: loads the scene and plays it from commands read one a line from standard input.
public static class Program
{
	private const string Usage =
		"commands: tap X Y | swipe X1 Y1 X2 Y2 | hold X Y SECONDS | pinch DELTA | drag2 DX DY | click NAME | key NAME | wait SECONDS | pause | show | quit";

	public static int Main(string[] args)
	{
		string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-host");
		// Only --data DIR is accepted; any other word, or --data with nothing after it, prints the
		// usage line and exits with 1.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
				dataPath = Path.GetFullPath(args[++i]);
			else
			{
				Console.WriteLine("usage: host [--data DIR]");
				return 1;
			}
		}

		Scene scene = SceneBuilder.Load(dataPath);
		Player player = new Player(scene);
		// The first frame: every Start runs.
		Engine.Frame();
		bool isQuit = false;
		// The engine prints OpenURL and Application.Quit itself; a quit ends the loop.
		Engine.QuitRequested += () => isQuit = true;
		Console.WriteLine("data in " + dataPath + ". " + Usage);

		string line;
		while (!isQuit && (line = Console.ReadLine()) != null)
		{
			// Echoing piped commands puts each one in the output next to what it printed.
			if (Console.IsInputRedirected)
				Console.WriteLine("> " + line);
			if (!Run(player, line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
				break;
		}
		Engine.Quit();
		return 0;
	}

	// Runs one command; false for quit.
	private static bool Run(Player player, string[] word)
	{
		if (word.Length == 0)
			return true;
		// n[i] holds word[i + 1] parsed with the invariant culture, so 0.5 reads the same in any
		// locale. isNumbers turns false if any argument fails, and stays true when there are none.
		float[] n = new float[word.Length - 1];
		bool isNumbers = true;
		for (int i = 1; i < word.Length; i++)
			isNumbers &= float.TryParse(word[i], NumberStyles.Float, CultureInfo.InvariantCulture, out n[i - 1]);

		// Each command needs its exact argument count or falls through to the usage line. key also
		// rejects numeric names, which Enum.TryParse would otherwise accept as a KeyCode value.
		string command = word[0].ToLowerInvariant();
		if (command == "quit" && n.Length == 0)
			return false;
		else if (command == "show" && n.Length == 0)
			Console.WriteLine(player.Show());
		else if (command == "tap" && n.Length == 2 && isNumbers)
			player.Tap(n[0], n[1]);
		else if (command == "swipe" && n.Length == 4 && isNumbers)
			player.Swipe(n[0], n[1], n[2], n[3]);
		else if (command == "hold" && n.Length == 3 && isNumbers)
			player.Hold(n[0], n[1], n[2]);
		else if (command == "pinch" && n.Length == 1 && isNumbers)
			player.Pinch(n[0]);
		else if (command == "drag2" && n.Length == 2 && isNumbers)
			player.Drag2(n[0], n[1]);
		else if (command == "pause" && n.Length == 0)
			player.Pause();
		else if (command == "wait" && n.Length == 1 && isNumbers)
			player.Wait(n[0]);
		else if (command == "click" && word.Length == 2)
		{
			if (!player.Click(word[1]))
				Console.WriteLine("nothing to click named " + word[1] + "; on the screen now: " + string.Join(" ", player.Clickable()));
		}
		else if (command == "key" && word.Length == 2 && Enum.TryParse(word[1], true, out KeyCode key) && !int.TryParse(word[1], out _))
			player.Key(key);
		else
			Console.WriteLine(Usage);
		return true;
	}
}
