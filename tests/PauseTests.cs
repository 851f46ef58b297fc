/*
 * Covers pause, game over and the new-unit popup in the Game scene. Most tests begin with
 * StartWithASoldier: a battle from a new prefs file with one SOLDIER_2 spawned after six seconds.
 * Paused tells whether the state machine is in PauseState, and LoseTheBunker builds on
 * StartWithASoldier to reach the game-over screen. The last test reads only level data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PauseTests
{
	static BaseUnit StartWithASoldier()
	{
		Harness.StartBattle(Harness.NewPrefs());
		Harness.Wait(6);
		return GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_2, new Vector3(0, 300, 0));
	}

	static bool Paused { get { return StateManager.CurrentState is PauseState; } }

	[Fact]
	public void PauseStopsTheBattleAndResumeGoesOn()
	{
		BaseUnit soldier = StartWithASoldier();
		Harness.Wait(0.5f);
		Commands.Key(KeyCode.Escape);
		Harness.Wait(1);
		Assert.True(Paused);
		// The position is taken once paused. Two more seconds must leave it unchanged, and after
		// resume the soldier must have moved.
		Vector3 at = soldier.transform.position;
		Harness.Wait(2);
		Assert.Equal(at, soldier.transform.position);
		Assert.Contains("Normandy, Phase 1", Commands.Show());

		Harness.Tap("ResumeText");
		Harness.Wait(1);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		Assert.NotEqual(at, soldier.transform.position);

		Harness.Tap("PauseButton");
		Harness.Wait(1);
		Assert.True(Paused);
		Harness.Tap("ResumeText");
		Harness.Wait(1);
		// Unity sends OnApplicationPause when the app goes to the background, and that must pause
		// a running battle.
		Engine.Broadcast("OnApplicationPause", true);
		Assert.True(Paused);
	}

	[Fact]
	public void RestartAsksFirstAndCountsARetry()
	{
		StartWithASoldier();
		Commands.Key(KeyCode.Escape);
		Harness.Wait(1);
		Harness.Tap("RestartText");
		Harness.Wait(1);
		Assert.Contains("restart current phase?", Commands.Show());
		// Answering NO must close the question and keep the game paused, with no scene asked for.
		Harness.Tap("NO");
		Harness.Wait(1);
		Assert.True(Paused);
		Assert.DoesNotContain("Do you really", Commands.Show());
		Assert.Empty(Harness.ScenesAsked);

		Harness.Tap("RestartText");
		Harness.Wait(1);
		Harness.Tap("YES");
		Harness.Wait(0.5f);
		Assert.Equal(new[] { "Game" }, Harness.ScenesAsked);
		// The confirmed restart counts one retry for location 0, phase 0.
		Assert.Equal(1, PlayerInfo.GetRetries(0, 0));
	}

	[Fact]
	public void ExitAsksFirstAndGoesToTheMenu()
	{
		StartWithASoldier();
		Commands.Key(KeyCode.Escape);
		Harness.Wait(1);
		Harness.Tap("ExitText");
		Harness.Wait(1);
		Assert.Contains("Do you really want to exit", Commands.Show());
		Harness.Tap("YES");
		Harness.Wait(0.5f);
		Assert.Equal(new[] { "MainMenu" }, Harness.ScenesAsked);
		// After leaving for the menu, the loading overlay must not still be showing.
		Assert.False(Object.FindObjectOfType<LoadingManager>().overlay.activeSelf);
	}

	[Fact]
	public void TheSoundButtonTogglesSoundAndItIsSaved()
	{
		StartWithASoldier();
		// The path is kept so Harness.Start can reopen this same save at the end.
		string prefs = PlayerPrefs.FilePath;
		Commands.Key(KeyCode.Escape);
		Harness.Wait(1);
		Harness.Tap("SoundButton");
		Assert.False(PlayerInfo.SoundEnabled);
		Assert.Equal("off", PauseObjects.SoundButton.GetCurAnim().name);
		Harness.Wait(0.5f);
		Harness.Tap("SoundButton");
		Assert.True(PlayerInfo.SoundEnabled);
		// Three taps turn sound off, on and off again, and the restart must read that last saved
		// value back.
		Harness.Tap("SoundButton");
		Harness.Start(prefs);
		Assert.False(PlayerInfo.SoundEnabled);
	}

	static void LoseTheBunker()
	{
		StartWithASoldier();
		// A hit of 5000 must end the battle within a second; the failure text is checked only
		// after six more seconds.
		Bunker.Hit(5000);
		Harness.Wait(1);
		Assert.IsType<GameOverState>(StateManager.CurrentState);
		Harness.Wait(6);
		Assert.Contains("YOU FAILED! / And what now?", Commands.Show());
	}

	[Fact]
	public void GameOverOffersAgainAndExit()
	{
		LoseTheBunker();
		Assert.True(Camera.main.orthographicSize < 480);
		Harness.Tap("Again");
		Harness.Wait(0.5f);
		Assert.Equal(new[] { "Game" }, Harness.ScenesAsked);

		// LoseTheBunker starts afresh, and Harness.Start clears the scene list, so only Exit's
		// scene is counted.
		LoseTheBunker();
		Harness.Tap("Exit");
		Harness.Wait(0.5f);
		Assert.Equal(new[] { "MainMenu" }, Harness.ScenesAsked);
	}

	[Fact]
	public void ANewUnitIsIntroducedOnceWithItsWavesText()
	{
		string prefs = Harness.NewPrefs();
		Harness.StartBattle(prefs, 0, 1);
		// StartBattle marks every unit popup as done, so the jeep's popup is turned back on to
		// make it appear.
		PlayerInfo.SetPopupDone("JEEP_1", false);
		Harness.Wait(18);
		Assert.IsType<UnitPopupState>(StateManager.CurrentState);
		Assert.Contains("Jeeps are fast.", Commands.Show());
		// BreakText runs as a task with a two-second limit, so a wrap that never ends fails the
		// test instead of stalling it. With width 10, the expected text cuts the long word
		// mid-word into lines of 9 characters, each ending in a newline.
		var wrap = System.Threading.Tasks.Task.Run(() => Func.BreakText("Flammenwerfertruppen attack", 10));
		Assert.True(wrap.Wait(2000));
		Assert.Equal("Flammenwe\nrfertrupp\nen attack\n", wrap.Result);
		Harness.Wait(2);
		Commands.Tap(320, 480);
		Harness.Wait(1);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		Assert.True(PlayerInfo.IsPopupDone("JEEP_1"));

		// With the same file, the popup is now saved as done, so the battle must stay in the game
		// state.
		Harness.StartBattle(prefs, 0, 1);
		Harness.Wait(18);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
	}

	[Fact]
	public void NoCampaignWaveSpawnsAUnitBeforeTheWaveThatIntroducesIt()
	{
		Harness.Start(Harness.NewPrefs());
		// LevelCount - 3 keeps the first 4 of the 7 levels StartTests expects, with their waves in
		// order.
		var waves = Enumerable.Range(0, LevelInfo.LevelCount - 3).SelectMany(l => LevelInfo.Get(l).days).SelectMany(d => d.waves).ToList();
		var introduced = new HashSet<UnitNameEnum>();
		foreach (Wave wave in waves)
		{
			if (wave.hasTutorial) introduced.Add(wave.tutorialUnit);
			// A wave may spawn the unit it introduces, because its tutorial unit is added before
			// the check; units that no wave introduces are not checked.
			Assert.All(wave.enemies.Where(e => waves.Any(w => w.hasTutorial && w.tutorialUnit == e)), e => Assert.Contains(e, introduced));
		}
	}
}
