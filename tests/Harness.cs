using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a fresh engine with its own PlayerPrefs file, and records what it logs
/// and which scenes were asked for.
/// </summary>
public static class Harness
{
	public static readonly List<string> Log = new List<string>();
	public static readonly List<string> ScenesAsked = new List<string>();

	public static string NewPrefs() { return Path.Combine(Path.GetTempPath(), "d39-" + Guid.NewGuid().ToString("N") + ".prefs"); }

	/// <summary>A (re)start of the game: everything from the last run is gone but the saved file.</summary>
	public static void Start(string prefs)
	{
		Engine.Reset();
		LevelInfo.Reset();
		ItemInfo.Reset();
		Log.Clear();
		ScenesAsked.Clear();
		Debug.Output = Log.Add;
		PlayerPrefs.FilePath = prefs;
		Scenes.Start();
		Engine.SceneLoaded += ScenesAsked.Add;
		Engine.SceneMissing += ScenesAsked.Add;
	}

	public static void Tap(string name) { Commands.Run("tap " + name); }
	public static void Wait(float seconds) { Engine.RunSeconds(seconds); }
}
