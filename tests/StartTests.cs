/*
 * Checks the first start: Harness.Start must land in MainMenu with the level, item, slot and text
 * data loaded, and each menu button must ask for its scene at once. The last test sets progress,
 * saves it and restarts on the same file to read it back.
 */
using System.Globalization;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuStartsWithTheDataAndPlayLeadsToLevelSelect()
	{
		Harness.Start(Harness.NewPrefs());
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(7, LevelInfo.LevelCount);
		Assert.Equal("LEV_1", LevelInfo.Get(0).id);
		Assert.Equal(3, LevelInfo.Get(0).days.Count);
		Assert.NotNull(ItemInfo.GetById("anti_infantry_gun"));
		Assert.Equal("Left machine gun", SlotInfo.Name(SlotEnum.MACHINE_GUN_L));
		Assert.Equal("DEFEND!", TextManager.Get("DEFEND!"));

		Harness.Tap("Play");
		Assert.Equal(new[] { "LevelSelect" }, Harness.ScenesAsked);

		CultureInfo culture = CultureInfo.CurrentCulture;
		// Polish culture writes decimals with a comma, so 0.3 and 3.5 come out only if the data is
		// read independently of the current culture. The culture is restored in finally.
		CultureInfo.CurrentCulture = new CultureInfo("pl-PL");
		try
		{
			Harness.Start(Harness.NewPrefs());
			Assert.Equal(0.3f, ItemInfo.GetById("anti_infantry_gun").levels[0].fireRate);
			Assert.Equal(3.5f, LevelInfo.Get(0).days[0].waves[1].spawnFreq);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	[Fact]
	public void MenuButtonsLeadToSurvivalStoreAndLeaderboards()
	{
		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Survival");
		Assert.Equal(new[] { "Survival" }, Harness.ScenesAsked);
		// Each button gets a new start, which clears the scene list, so the list holds only that
		// button's scene.
		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Store");
		Assert.Equal(new[] { "InApps" }, Harness.ScenesAsked);

		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Leaderboards");
		Harness.Wait(0.1f);
		Assert.DoesNotContain("[leaderboard] shown", Harness.Log);
		// Without sign-in the leaderboard must not show, and the menu's button lock must be
		// released again.
		Assert.False(MainMenuButtonChecker.Locked);

		// Sign-in is switched off in finally, so it is off again even when the assert fails.
		Social.SignInForTest(true);
		try
		{
			Harness.Tap("Leaderboards");
			Harness.Wait(0.1f);
			Assert.Contains("[leaderboard] shown", Harness.Log);
		}
		finally { Social.SignInForTest(false); }
	}

	[Fact]
	public void ProgressIsSavedAndLoadedAcrossARestart()
	{
		string prefs = Harness.NewPrefs();
		Harness.Start(prefs);
		Assert.True(PlayerInfo.IsLevelUnlocked(0));
		Assert.False(PlayerInfo.IsLevelUnlocked(1));
		Assert.True(PlayerInfo.IsItemEquipped("anti_infantry_gun", SlotEnum.MACHINE_GUN_L));

		PlayerInfo.Score = 750;
		PlayerInfo.UnlockLevel(1);
		// UpdateStars counts for the current phase, which on a new save is location 0, day 0, so
		// the restart must read back 2 stars there.
		PlayerInfo.UpdateStars(2);
		// Save is called before the restart so these values are in the file it reads.
		PlayerInfo.Save();

		Harness.Start(prefs);
		Assert.Equal(750, PlayerInfo.Score);
		Assert.True(PlayerInfo.IsLevelUnlocked(1));
		Assert.Equal(2, PlayerInfo.GetStarCountForDay(0, 0));
		Assert.True(PlayerInfo.IsItemEquipped("anti_infantry_gun", SlotEnum.MACHINE_GUN_L));
	}
}
