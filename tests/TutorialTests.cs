/*
 * Checks tutorials by starting a battle with the tutorial's done flag cleared. Each test waits for
 * the demonstration unit under the tutorial camera to die, ends the tutorial with a tap, and
 * checks that the flag was saved. A second battle on the same prefs must stay in the game state
 * with bunker gun stats equal to the first run's. The medal tutorial is triggered by killing a
 * soldier spawned with "gold".
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	static void StartPhaseWith(string prefs, string tutorial, int level, int day)
	{
		Harness.StartBattle(prefs, level, day);
		// The flag is cleared on the prefs that StartBattle has already loaded, leaving that
		// tutorial pending for this battle.
		PlayerInfo.SetTutorialDone(tutorial, false);
	}

	static void EndItWithATap(string title)
	{
		// While the tutorial runs it is the current state and its camera is on. After the tap,
		// GameManager must be current again with the main camera enabled.
		Assert.IsType<TutorialState>(StateManager.CurrentState);
		Assert.True(Cameras.Tutorial.enabled);
		Assert.Contains(title, Commands.Show());
		Harness.Wait(5);
		Commands.Tap(320, 480);
		Harness.Wait(1);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		Assert.True(Cameras.Main.enabled);
	}

	/// <summary>Each bunker gun's infantry damage and fire rate.</summary>
	static string GunStats()
	{
		// Guns without a Gun component are skipped. Each remaining gun gives "damage/shotFreq",
		// joined with spaces, so one string comparison covers every gun.
		return string.Join(" ", UnityEngine.Object.FindObjectOfType<Bunker>().guns.Select(g => g.GetComponent<Gun>()).Where(g => g != null).Select(g => g.damageInfantry + "/" + g.shotFreq));
	}

	[Theory]
	[InlineData("targeting", 0, 0, "Targeting")]
	[InlineData("multitargeting", 0, 1, "Multiple targeting")]
	[InlineData("grenade", 0, 2, "Special weapons")]
	[InlineData("artillery", 1, 3, "Artillery")]
	public void ATutorialStartsOnItsPhasesSpawnsEndsWithATapAndIsNotShownAgain(string tutorial, int level, int day, string title)
	{
		string prefs = Harness.NewPrefs();
		StartPhaseWith(prefs, tutorial, level, day);
		Func<bool> demonstrationKilled = () => Cameras.Tutorial.GetComponentsInChildren<BaseUnit>(true).Any(u => u.dead);
		// Polls in 0.25 s steps for up to 16 s, stopping as soon as any demonstration unit,
		// inactive ones included, is dead.
		for (float t = 0; t < 16 && !demonstrationKilled(); t += 0.25f) Harness.Wait(0.25f);
		Assert.True(demonstrationKilled());
		EndItWithATap(title);
		Assert.True(PlayerInfo.IsTutorialDone(tutorial));
		// For the artillery tutorial the artillery button must be inactive afterwards; for the
		// other tutorials this assertion always passes.
		Assert.False(tutorial == "artillery" && TutorialObjects.ArtilleryButton.gameObject.active);
		Harness.Wait(5);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		string guns = GunStats();

		// Replaying the same prefs for 12 s must not bring the tutorial back into the state, and
		// the guns must match the earlier stats.
		Harness.StartBattle(prefs, level, day);
		Harness.Wait(12);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		Assert.Equal(guns, GunStats());
	}

	[Fact]
	public void TheMedalTutorialStartsOnTheFirstMedalDropped()
	{
		StartPhaseWith(Harness.NewPrefs(), "medal", 0, 0);
		Harness.Wait(6);
		Assert.Same(GameManager.GetInstance(), StateManager.CurrentState);
		// Killing a "gold" soldier at once drops a medal, and the medal tutorial is expected to
		// open within half a second.
		BaseUnit unit = GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_2, "gold", new Vector3(0, 200, 0));
		unit.Hit(1000, null);
		Harness.Wait(0.5f);
		EndItWithATap("Collecting medals");
		Assert.True(PlayerInfo.IsTutorialDone("medal"));
	}
}
