using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the host's scene with its own persistentDataPath, as a player would.
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> Log = new List<string>();
	protected readonly List<string> OpenedUrls = new List<string>();
	protected Scene Scene;
	protected Player Player;

	protected GameTest()
	{
		Engine.Logged += OnLogged;
		Engine.OpenedURL += OnOpenedUrl;
	}

	// Starts the game; a later run when the tutorial was already played, unless asked for the first.
	protected void Start(bool isFirstRun = false)
	{
		if (!isFirstRun)
		{
			Engine.Reset(DataPath);
			if (PlayerPrefs.GetInt("WasBriefing", 0) == 0)
			{
				PlayerPrefs.SetInt("WasBriefing", 1);
				PlayerPrefs.Save();
			}
		}
		Scene = SceneBuilder.Load(DataPath);
		Player = new Player(Scene);
		Engine.Frame();
	}

	// Fresh saved data holding the given prefs: key, value pairs (int or string).
	protected void SavePrefs(params object[] prefs)
	{
		Engine.Reset(DataPath);
		for (int i = 0; i < prefs.Length; i += 2)
		{
			if (prefs[i + 1] is int)
				PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
			else
				PlayerPrefs.SetString((string)prefs[i], (string)prefs[i + 1]);
		}
		PlayerPrefs.Save();
	}

	// Quits the running game and starts it again on the same saved data.
	protected void Restart()
	{
		Engine.Quit();
		Start();
	}

	protected bool Logged(string part)
	{
		return Log.Exists(line => line.Contains(part));
	}

	private void OnLogged(string line)
	{
		Log.Add(line);
	}

	private void OnOpenedUrl(string url)
	{
		OpenedUrls.Add(url);
	}

	public void Dispose()
	{
		Engine.Logged -= OnLogged;
		Engine.OpenedURL -= OnOpenedUrl;
		try
		{
			Directory.Delete(DataPath, true);
		}
		catch (IOException)
		{
		}
	}
}
