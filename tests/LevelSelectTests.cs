/*
 * Checks the LevelSelect scene from a fixed progress. StartLevelSelect writes stars, a finished
 * Normandy and an unlocked Ardennes into a new prefs file, taps Play and clears the scene list, so
 * each test sees only the scenes it asks for itself. Screen calls Commands.Show on every use, so
 * each assert matches the screen as it is at that moment.
 */
using UnityEngine;
using Xunit;

public class LevelSelectTests
{
	/// <summary>Normandy finished with 3 and 2 stars in its first phases, Ardennes at its third phase.</summary>
	static void StartLevelSelect()
	{
		Harness.Start(Harness.NewPrefs());
		PlayerInfo.CurrentLevel = 0;
		PlayerInfo.SetLevelDay(0, 0);
		// UpdateStars takes no phase, so the SetLevelDay before each call picks the phase it
		// counts for: 3 stars for day 0, then 2 for day 1.
		PlayerInfo.UpdateStars(3);
		PlayerInfo.SetLevelDay(0, 1);
		PlayerInfo.UpdateStars(2);
		PlayerInfo.SetLevelFinished(0, true);
		PlayerInfo.UnlockLevel(1);
		// Ardennes is left at day index 2, which the Fight test expects to find again as
		// CurrentLevelDay.
		PlayerInfo.SetLevelDay(1, 2);
		Harness.Tap("Play");
		Harness.Wait(1);
		Harness.ScenesAsked.Clear();
	}

	static string Screen { get { return Commands.Show(); } }

	[Fact]
	public void LocationsAreBrowsedWithTheirPhaseStarsAndLock()
	{
		StartLevelSelect();
		Assert.Contains("Normandy", Screen);
		Assert.Contains("text (520, 440) -", Screen);
		Assert.Contains("stars (260, 440) 1", Screen);

		Harness.Tap("ButtonNext");
		Harness.Wait(2);
		Assert.Contains("Ardennes", Screen);
		Assert.Contains("3/4", Screen);
		Assert.Contains("ButtonFight", Screen);

		// A drag from x 500 to x 100 is a leftward swipe and must move one location on, from
		// Ardennes to Stalingrad.
		Commands.Drag(500, 600, 100, 600);
		Harness.Wait(2);
		Assert.Contains("Stalingrad", Screen);
		Assert.Contains("DEFEND PREVIOUS LOCATION TO UNLOCK!", Screen);
		Assert.Contains("1/?", Screen);
		Assert.Equal(1f, Object.FindObjectOfType<LevelSelectManager>().locked.color.a);
		Assert.DoesNotContain("ButtonFight", Screen);
		// On the locked location, neither a tap at (320, 80) nor an up arrow may ask for a scene.
		Commands.Tap(320, 80);
		Commands.Key(KeyCode.UpArrow);
		Harness.Wait(2);
		Assert.Empty(Harness.ScenesAsked);

		Commands.Key(KeyCode.LeftArrow);
		Harness.Wait(2);
		Assert.Contains("Ardennes", Screen);
		// Two up-arrow presses must ask for Shop only once, as the single-element array shows.
		Commands.Key(KeyCode.UpArrow);
		Commands.Key(KeyCode.UpArrow);
		Harness.Wait(2);
		Assert.Equal(new[] { "Shop" }, Harness.ScenesAsked);
	}

	[Fact]
	public void FightOnAnUnlockedLocationMakesItCurrentAndLoadsTheShop()
	{
		StartLevelSelect();
		Harness.Tap("ButtonNext");
		Harness.Wait(2);
		Harness.Tap("ButtonFight");
		Harness.Wait(2);
		Assert.Equal(new[] { "Shop" }, Harness.ScenesAsked);
		Assert.Equal(1, PlayerInfo.CurrentLevel);
		Assert.Equal(2, PlayerInfo.CurrentLevelDay);
		Assert.False(PlayerInfo.IsRepeatingLevel);
	}

	[Fact]
	public void AFinishedLocationsPhaseIsReplayedFromTheRepeatPopup()
	{
		StartLevelSelect();
		// DayItem3 is listed while the repeat popup is open and must be gone once RepeatBackButton
		// closes it.
		Harness.Tap("ButtonReset");
		Harness.Wait(1);
		Assert.Contains("DayItem3", Screen);
		Harness.Tap("RepeatBackButton");
		Harness.Wait(1);
		Assert.DoesNotContain("DayItem3", Screen);

		Harness.Tap("ButtonReset");
		Harness.Wait(1);
		// DayItem2 is the phase saved with 2 stars, so its second star sprite must be playing
		// "on".
		Assert.Equal("on", GameObject.Find("DayItem2").GetComponent<DayItem>().stars[1].GetCurAnim().name);
		Harness.Tap("DayItem2");
		Harness.Wait(1);
		Assert.Equal(new[] { "Shop" }, Harness.ScenesAsked);
		Assert.True(PlayerInfo.IsRepeatingLevel);
		Assert.Equal(0, PlayerInfo.CurrentLevel);
		// CurrentLevelDay is zero-based: DayItem2 maps to day index 1.
		Assert.Equal(1, PlayerInfo.CurrentLevelDay);
	}

	[Fact]
	public void EscapeGoesToTheMenu()
	{
		StartLevelSelect();
		// No Wait follows the key, so MainMenu must be asked for while the key is handled.
		Commands.Key(KeyCode.Escape);
		Assert.Equal(new[] { "MainMenu" }, Harness.ScenesAsked);
	}
}
