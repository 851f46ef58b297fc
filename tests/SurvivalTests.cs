/*
 * Drives the game through the test harness to check survival mode. A shared helper goes from the
 * menu to a survival battle, completes the "survival" purchase in the store to pass the funding
 * gate, and seeds the random generator before the fight starts. One test kills a few enemies,
 * destroys the bunker, and checks the high-score screen, the saved best for SURVIVAL_1 and the
 * score shown on the map. Another checks that a signed-in run writes a leaderboard log line, and a
 * third checks that Escape asks only for MainMenu.
 */
using UnityEngine;
using Xunit;

public class SurvivalTests
{
	/// <summary>From the menu to the first survival map's battle: the gate stops it unpaid, and survival is bought in the store by the test's own call.</summary>
	static void StartSurvivalBattle(bool signedIn)
	{
		// Sign-in is set before the game starts; with false, the first test expects no
		// "[leaderboard" log lines.
		Social.SignInForTest(signedIn);
		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Survival");
		Harness.Wait(2);
		Assert.Contains("Infantry survival", Commands.Show());
		Harness.Tap("ButtonFight");
		Harness.Wait(3);
		Harness.Tap("FightButton");
		Harness.Wait(1);
		Assert.Contains("Our army needs funding.", Commands.Show());
		Harness.TapText("SHOP");
		Harness.Wait(2);
		SmartIAP.CompletePurchaseForTest("survival");
		Commands.Key(KeyCode.Escape);
		Harness.Wait(3);
		// Seeding with 11 just before the fight gives the battle the same random draws on every
		// run.
		UnityEngine.Random.InitState(11);
		Harness.Tap("FightButton");
		Harness.Wait(2);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(PlayerInfo.IsSurvival);
	}

	[Fact]
	public void ASurvivalBattleEndsWithANewBestScoreShownOnTheMap()
	{
		StartSurvivalBattle(false);
		Assert.Equal("Prepare...", GameObject.Find("AnimText").GetComponent<TextMesh>().text);
		// Fighting stops at four kills or after 90 seconds; the upper bound of 10 allows for kills
		// past the fourth before Fight returns.
		Harness.Fight(() => GameManager.KillCount >= 4, 90);
		int kills = GameManager.KillCount;
		Assert.InRange(kills, 4, 10);
		Assert.Equal(kills.ToString(), GameObject.Find("KillsText").GetComponent<TextMesh>().text);

		// A 100000 hit is far beyond the 1200 bunker life asserted in WeaponTests. Kills are read
		// again after the wait because more can land meanwhile.
		Bunker.Hit(100000);
		Harness.Wait(9);
		kills = GameManager.KillCount;
		string screen = Commands.Show();
		Assert.Contains("NEW HIGH SCORE!", screen);
		Assert.Contains("You scored " + kills + " points.", screen);
		Assert.Equal(kills, PlayerInfo.SurvivalBest("SURVIVAL_1"));
		Assert.DoesNotContain(Harness.Log, l => l.StartsWith("[leaderboard"));

		Harness.Tap("Exit");
		Harness.Wait(1);
		Harness.Tap("Survival");
		Harness.Wait(2);
		// The best score is expected as text drawn at (540, 440) on the survival map screen.
		Assert.Contains("text (540, 440) " + kills, Commands.Show());
	}

	[Fact]
	public void TheBestScoreReachesTheLeaderboardOnlyWhenSignedIn()
	{
		// The finally block restores signed-out state, so later tests are not affected even if an
		// assertion fails.
		try
		{
			StartSurvivalBattle(true);
			Harness.Wait(6);
			// One soldier killed before the bunker falls gives a score of exactly 1, which matches
			// "score 1" in the expected log line.
			BaseUnit unit = GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_2, new Vector3(0, 200, 0));
			unit.Hit(1000, null);
			Bunker.Hit(100000);
			Harness.Wait(9);
			Assert.Contains("[leaderboard YOUR_SURVIVAL_1_LEADERBOARD_ID] score 1", Harness.Log);
		}
		finally { Social.SignInForTest(false); }
	}

	[Fact]
	public void EscapeGoesToTheMenu()
	{
		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Survival");
		Harness.Wait(1);
		// Clearing the list first means the assertion sees only the scenes requested by Escape.
		Harness.ScenesAsked.Clear();
		Commands.Key(KeyCode.Escape);
		Assert.Equal(new[] { "MainMenu" }, Harness.ScenesAsked);
	}
}
