/*
 * Drives the Shop scene. StartShop opens the shop for location 0 at a chosen phase with a given
 * medal count, clears the scene list and returns the prefs path for later restarts. OpenSlot,
 * TapRow and Answer tap a slot, a list row by its text, or a dialog button, each followed by a
 * wait. The tests check the medals taken, items bought, equipped and upgraded, the lock marks in
 * the Commands.Show text, and the scenes asked for.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	/// <summary>The shop before LEV_1's second phase, with the medals given.</summary>
	static string StartShop(int medals, int day = 1)
	{
		Harness.Start(Harness.NewPrefs());
		PlayerInfo.Score = medals;
		PlayerInfo.CurrentLevel = 0;
		PlayerInfo.SetLevelDay(0, day);
		Application.LoadLevel("Shop");
		Harness.Wait(2);
		Harness.ScenesAsked.Clear();
		return PlayerPrefs.FilePath;
	}

	static void OpenSlot(SlotEnum slot)
	{
		Harness.Tap("Slot_" + slot);
		Harness.Wait(1);
	}

	static void TapRow(string item)
	{
		// TapText taps the centre of the first visible UI text that starts with the item name,
		// flipping y into screen coordinates.
		Harness.TapText(item);
		Harness.Wait(1);
	}

	static void Answer(string button)
	{
		Harness.Wait(0.5f);
		Harness.TapText(button);
		Harness.Wait(1);
	}

	[Fact]
	public void BuyingAsksThenTakesTheMedalsEquipsAndSaves()
	{
		string prefs = StartShop(1000);
		OpenSlot(SlotEnum.MACHINE_GUN_C);
		Assert.Contains("ANTI-INFANTRY GUN", Commands.Show());
		TapRow("ANTI-INFANTRY GUN");
		Assert.Contains("Do you really want to buy", Commands.Show());
		Answer("NO");
		Assert.Equal(1000, PlayerInfo.Score);
		Assert.False(PlayerInfo.IsItemPurchased("anti_infantry_gun", SlotEnum.MACHINE_GUN_C));

		TapRow("ANTI-INFANTRY GUN");
		Answer("YES");
		// Buying for the centre slot takes 1000 - 800 = 200 medals, and 800 must show on screen
		// and survive the restart.
		Assert.Equal(800, PlayerInfo.Score);
		Assert.True(PlayerInfo.IsItemEquipped("anti_infantry_gun", SlotEnum.MACHINE_GUN_C));
		Assert.Contains("text (520, 920) 800", Commands.Show());
		Harness.Start(prefs);
		Assert.Equal(800, PlayerInfo.Score);
		Assert.True(PlayerInfo.IsItemEquipped("anti_infantry_gun", SlotEnum.MACHINE_GUN_C));
	}

	[Fact]
	public void UpgradingTakesTheNextLevelsPriceAndALockedLevelIsRefused()
	{
		// The width is set to 720 only for this test and put back to 640 in finally, so a failing
		// assert cannot leave the wider screen for later tests.
		UnityEngine.Screen.width = 720;
		try { Upgrade(); }
		finally { UnityEngine.Screen.width = 640; }
	}

	static void Upgrade()
	{
		StartShop(1000);
		OpenSlot(SlotEnum.MACHINE_GUN_L);
		TapRow("ANTI-INFANTRY GUN");
		Assert.Contains("Do you really want to", Commands.Show());
		Answer("YES");
		// StartTests shows this gun is already equipped in the left slot on a new save, so this
		// buys its next level for 1000 - 700 = 300 medals.
		Assert.Equal(700, PlayerInfo.Score);
		Assert.Equal(1, PlayerInfo.GetItemLevel("anti_infantry_gun", SlotEnum.MACHINE_GUN_L));
		UIShopItem row = Object.FindObjectsOfType<UIToolkit>().SelectMany(t => t.Elements).OfType<UIShopItem>().First(r => r.shopItem.id == "anti_infantry_gun");
		// The buy text keeps a fixed 0.8 scale, while the name follows the screen width factor.
		Assert.Equal(0.8f, row.buyText.localScale.x);
		Assert.Equal(ScreenInfo.WidthFactor, row.name.localScale.x);

		TapRow("ANTI-INFANTRY GUN");
		// The following level must be refused: OK leaves both the medals and the level unchanged.
		Assert.Contains("Further upgrades will be", Commands.Show());
		Assert.Equal(ScreenInfo.WidthFactor, Object.FindObjectOfType<ShopList>().modalText.localScale.x);
		Answer("OK");
		Assert.Equal(700, PlayerInfo.Score);
		Assert.Equal(1, PlayerInfo.GetItemLevel("anti_infantry_gun", SlotEnum.MACHINE_GUN_L));
	}

	[Fact]
	public void TooFewMedalsOfferTheStore()
	{
		StartShop(100);
		OpenSlot(SlotEnum.MACHINE_GUN_L);
		TapRow("ANTI-INFANTRY GUN");
		Assert.Contains("Need more medals?", Commands.Show());
		Answer("YES");
		Assert.Equal(100, PlayerInfo.Score);
		// With too few medals, YES must ask for the InApps scene without taking any medals.
		Assert.Equal(new[] { "InApps" }, Harness.ScenesAsked);
		Harness.Wait(2);
		Harness.Tap("BackButton");
		Harness.Wait(1);
		Assert.Equal(new[] { "InApps", "Shop" }, Harness.ScenesAsked);
	}

	[Fact]
	public void ABoughtItemIsEquippedFromTheList()
	{
		StartShop(1000);
		OpenSlot(SlotEnum.MACHINE_GUN_L);
		TapRow("ANTI-VEHICLE GUN");
		Answer("YES");
		Assert.True(PlayerInfo.IsItemEquipped("anti_vehicle_gun", SlotEnum.MACHINE_GUN_L));
		// Tapping the owned gun's row must equip it. The score must end at 600: all 400 medals go
		// to the anti-vehicle gun, and re-equipping costs nothing.
		Harness.Wait(3);
		TapRow("ANTI-INFANTRY GUN");
		Assert.True(PlayerInfo.IsItemEquipped("anti_infantry_gun", SlotEnum.MACHINE_GUN_L));
		Assert.Equal(600, PlayerInfo.Score);
	}

	[Fact]
	public void SlotsAndItemsUnlockWithProgressAndShowNewUntilSeen()
	{
		StartShop(0, 0);
		Assert.False(PlayerInfo.IsSlotUnlocked(SlotEnum.MACHINE_GUN_C));
		// The trailing newline makes the match cover the end of the line, so nothing such as NEW
		// may follow "locked".
		Assert.Contains("Slot_MACHINE_GUN_C icon locked\n", Commands.Show());
		StartShop(0, 1);
		Assert.True(PlayerInfo.IsSlotUnlocked(SlotEnum.MACHINE_GUN_C));
		Assert.True(PlayerInfo.IsItemUnlocked("anti_vehicle_gun", SlotEnum.MACHINE_GUN_L));
		Assert.False(PlayerInfo.IsItemUnlocked("universal_gun", SlotEnum.MACHINE_GUN_L));
		Assert.Contains("Slot_ARTILLERY_L icon locked\n", Commands.Show());
		// At phase 1 the centre slot unlocks and must show NEW until it is opened once.
		Assert.Contains("Slot_MACHINE_GUN_C icon none NEW", Commands.Show());
		OpenSlot(SlotEnum.MACHINE_GUN_C);
		Assert.Contains("Slot_MACHINE_GUN_C icon none\n", Commands.Show());
	}

	[Fact]
	public void ThePhasesTipWaitsForATry()
	{
		StartShop(0);
		Assert.DoesNotContain(") TIP", Commands.Show());
		Harness.Tap("FightButton");
		Harness.Wait(1);
		// Fight counts a retry, as the Fight test checks, and the tip must appear when the shop
		// loads again.
		Application.LoadLevel("Shop");
		Harness.Wait(2);
		Assert.Contains(") TIP", Commands.Show());
	}

	[Fact]
	public void ASlotTappedWhileAListIsOpenSwitchesTheListAndBuysNothing()
	{
		StartShop(1000);
		OpenSlot(SlotEnum.MACHINE_GUN_L);
		OpenSlot(SlotEnum.MACHINE_GUN_C);
		Assert.Contains("Centre machine gun", Commands.Show());
		// Tapping a second slot while a list is open must switch to the centre list and raise no
		// buy question.
		Assert.DoesNotContain("Do you really want", Commands.Show());
	}

	[Fact]
	public void BackClosesTheListThenGoesToTheMenu()
	{
		StartShop(0);
		OpenSlot(SlotEnum.MACHINE_GUN_L);
		Assert.True(ShopManager.ListVisible);
		Harness.Tap("BackButton");
		Harness.Wait(1);
		Assert.False(ShopManager.ListVisible);
		Assert.Empty(Harness.ScenesAsked);
		// The first back press closes only the list. Escape afterwards must ask for MainMenu
		// without any wait.
		Commands.Key(KeyCode.Escape);
		Assert.Equal(new[] { "MainMenu" }, Harness.ScenesAsked);
	}

	[Fact]
	public void FightLoadsTheBattleWithTheEquippedItems()
	{
		StartShop(0);
		// The grenade is equipped after the shop has loaded, and the battle must still give it to
		// the left special weapon button.
		Harness.Equip("grenade", SlotEnum.SPECIAL_WEAPON_L);
		Harness.Tap("FightButton");
		Harness.Wait(2);
		Assert.Equal(new[] { "Game" }, Harness.ScenesAsked);
		// Fight counts a retry for location 0, phase 1.
		Assert.Equal(1, PlayerInfo.GetRetries(0, 1));
		Assert.NotNull(GameObject.Find("SpecialWeaponL").GetComponent<ButtonToSwipe>().weapon);
	}

	[Fact]
	public void TheRateAppPromptShowsWhenItIsDue()
	{
		Harness.Start(Harness.NewPrefs());
		PlayerInfo.ShouldRateApp = true;
		Application.LoadLevel("Shop");
		Harness.Wait(2);
		Assert.Contains("We need your feedback", Commands.Show());
	}
}
