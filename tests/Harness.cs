using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a fresh engine with its own PlayerPrefs file, and records what it logs
/// and which scenes were asked for.
/// </summary>
public static class Harness
{
	/// <summary>
	/// Static and shared by every test. This works only because the assembly turns off parallel
	/// test runs, and Start clears both lists.
	/// </summary>
	public static readonly List<string> Log = new List<string>();
	public static readonly List<string> ScenesAsked = new List<string>();

	/// <summary>The tests' PlayerPrefs files, all in one folder that goes when the test run ends.</summary>
	static readonly string prefsFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "d39-" + Guid.NewGuid().ToString("N"))).FullName;

	/// <summary>
	/// Deletes the folder and every prefs file in it when the process exits. The field initializer
	/// has already created the folder by then.
	/// </summary>
	static Harness() { AppDomain.CurrentDomain.ProcessExit += (sender, e) => Directory.Delete(prefsFolder, true); }

	/// <summary>
	/// Only a path is made here. Each call gives a name no other test uses, so a test starts with
	/// no saved data unless it reuses a path.
	/// </summary>
	public static string NewPrefs() { return Path.Combine(prefsFolder, Guid.NewGuid().ToString("N") + ".prefs"); }

	/// <summary>A (re)start of the game: everything from the last run is gone but the saved file (and the statics a new process would have afresh).</summary>
	public static void Start(string prefs)
	{
		Engine.Reset();
		LevelInfo.Reset();
		ItemInfo.Reset();
		ShopList.rateApp = ShopList.openInapps = ShopList.itemLocked = false;
		LoadingManager.Hide();
		Log.Clear();
		ScenesAsked.Clear();
		Debug.Output = Log.Add;
		// Rethrows each script error with its own stack trace, so an exception in game code fails
		// the test that caused it.
		Engine.ScriptError = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw;
		// Set before Scenes.Start runs any game code.
		PlayerPrefs.FilePath = prefs;
		Scenes.Start();
		// Added after Scenes.Start, so the scene it opens is not recorded and tests see only the
		// scenes asked for afterwards.
		Engine.SceneLoaded += ScenesAsked.Add;
		Engine.SceneMissing += ScenesAsked.Add;
	}

	/// <summary>The Game scene of a location and phase with the items ("id@SLOT") equipped, its tutorials and unit popups already seen, with a fixed random seed.</summary>
	public static void StartBattle(string prefs, int level = 0, int day = 0, params string[] equipped)
	{
		Start(prefs);
		// "anti_vehicle_gun@MACHINE_GUN_C" gives the id anti_vehicle_gun and the slot
		// MACHINE_GUN_C. A string without '@', or an unknown slot name, throws.
		foreach (string e in equipped) Equip(e.Split('@')[0], (SlotEnum)Enum.Parse(typeof(SlotEnum), e.Split('@')[1]));
		UnityEngine.Random.InitState(7);
		foreach (string t in new[] { "targeting", "medal", "multitargeting", "grenade", "artillery" }) PlayerInfo.SetTutorialDone(t, true);
		// Marked done so no unit popup breaks into the battle. A test that wants one clears its
		// flag again.
		foreach (UnitNameEnum u in Enum.GetValues(typeof(UnitNameEnum))) PlayerInfo.SetPopupDone(u.ToString(), true);
		PlayerInfo.UnlockLevel(level);
		PlayerInfo.CurrentLevel = level;
		PlayerInfo.SetLevelDay(level, day);
		Application.LoadLevel("Game");
		// One frame lets the load happen. The list is then cleared so "Game" itself does not
		// count.
		Engine.RunFrames(1);
		ScenesAsked.Clear();
	}

	/// <summary>The item bought and equipped in the slot, as the shop does.</summary>
	public static void Equip(string id, SlotEnum slot)
	{
		PlayerInfo.PurchaseItem(ItemInfo.GetById(id), 0, slot, false);
		PlayerInfo.EquipItem(id, slot);
	}

	/// <summary>Plays as a player: every half second taps a medal, or else the living enemy nearest the bunker.</summary>
	public static void Fight(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.5f)
		{
			Wait(0.5f);
			GameObject medal = GameObject.FindGameObjectsWithTag("Medal").FirstOrDefault(m => GameManager.IsOnScreen(m.transform.position));
			BaseUnit enemy = GameObject.FindGameObjectsWithTag("Enemy").Select(g => g.GetComponent<BaseUnit>())
				.Where(u => !u.dead && GameManager.IsOnScreen(u.transform.position) && u.transform.position.y < 380)
				.OrderBy(u => u.transform.position.y).FirstOrDefault();
			if (medal != null) TapAt(medal.transform.position);
			else if (enemy != null) TapAt(enemy.transform.position);
		}
	}

	public static void TapAt(Vector3 world)
	{
		Vector2 p = Commands.ScreenOf(world);
		Commands.Tap(p.x, p.y);
	}

	public static void Tap(string name) { Commands.Run("tap " + name); }

	/// <summary>Taps the UI text that starts so, where it is on screen.</summary>
	public static void TapText(string start)
	{
		// First throws when no visible text starts so.
		UITextInstance t = UnityEngine.Object.FindObjectsOfType<UIToolkit>().SelectMany(k => k.Elements).OfType<UITextInstance>()
			.First(e => e.visible && e.text.Trim().StartsWith(start));
		Vector2 p = t.screenPosition + new Vector2(t.width / 2, t.height / 2);
		// The y is flipped to screen height minus y, as the UI position and the tap count y from
		// opposite edges.
		Commands.Tap(p.x, UnityEngine.Screen.height - p.y);
	}
	public static void Wait(float seconds) { Engine.RunSeconds(seconds); }
}
