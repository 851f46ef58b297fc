/*
 * Tests the InApps store and what it pays for without a real store: billing, ads and social login
 * are driven through the ForTest hooks. Rows collects the store's list rows from every UIToolkit.
 * StartGatedShop brings a new save to Fight before Stalingrad, optionally after a missions
 * purchase. Hooks that switch something on are switched off again in finally.
 */
using System.Linq;
using Soomla.Profile;
using UnityEngine;
using Xunit;

public class StoreTests
{
	static void StartStore()
	{
		Harness.Start(Harness.NewPrefs());
		Harness.Tap("Store");
		Harness.Wait(2);
	}

	static UIInAppItem[] Rows()
	{
		return Object.FindObjectsOfType<UIToolkit>().SelectMany(t => t.Elements).OfType<UIInAppItem>().ToArray();
	}

	[Fact]
	public void TheStoreListsTheProductsAndAPurchaseComesBackCancelled()
	{
		StartStore();
		// The rows must come in this order, the medal packs first from largest to smallest.
		Assert.Equal(new[] { "medals_125k", "medals_80k", "medals_50k", "medals_25k", "medals_10k", "missions", "survival", "missions_survival", "multiplier_3x" },
			Rows().Select(r => r.shopItem));
		// The coordinates of the line ending in " missions" are cut out between the brackets and
		// stripped of their comma. For example, "row (320, 500) missions" becomes "tap 320 500".
		Commands.Run("tap " + Commands.Show().Split('\n').First(l => l.EndsWith(" missions")).Split('(', ')')[1].Replace(",", ""));
		Harness.Wait(1);
		Assert.Contains("[billing] purchase of missions cancelled: no store", Harness.Log);
		Assert.False(PlayerInfo.MissionsPurchased);
		Harness.Tap("0 $");
		Harness.Wait(1);
		Assert.Contains("[billing] purchase of medals_125k cancelled: no store", Harness.Log);
		// After a cancelled purchase, both input locks must be released.
		Assert.False(InAppList.Locked);
		Assert.False(InAppsInputManager.Locked);

		Commands.Key(KeyCode.Escape);
		Harness.Wait(0.5f);
		Assert.Contains("MainMenu", Harness.ScenesAsked);
		Assert.False(Object.FindObjectOfType<LoadingManager>().overlay.activeSelf);
	}

	[Fact]
	public void PurchasesRefundsAndRestoresDeliveredByTheBillingEvents()
	{
		StartStore();
		SmartIAP.CompletePurchaseForTest("medals_10k");
		// The pack must grant 5000 medals before any wait, counted both in the score and as
		// purchased medals.
		Assert.Equal(5000, PlayerInfo.Score);
		Assert.Equal(5000, PlayerInfo.PurchasedMedals);
		Harness.Wait(1);
		Assert.Contains("granted.", Commands.Show());
		Harness.TapText("OK");
		Harness.Wait(1);
		Assert.DoesNotContain("granted.", Commands.Show());

		SmartIAP.CompletePurchaseForTest("missions");
		Assert.True(PlayerInfo.MissionsPurchased);
		// A refund must take the missions purchase back.
		SmartIAP.RefundForTest("missions");
		Assert.False(PlayerInfo.MissionsPurchased);
		Harness.Wait(1);
		Assert.Contains("refunded.", Commands.Show());

		// After a restart on the same save, reporting survival as owned must set its purchase, and
		// the 5000 medals must have been saved.
		Harness.Start(PlayerPrefs.FilePath);
		SmartIAP.ReportOwnedForTest("survival");
		Assert.True(PlayerInfo.SurvivalPurchased);
		Assert.Equal(5000, PlayerInfo.Score);
	}

	/// <summary>From the store, where missions may be bought, to Fight in the shop before a phase of Stalingrad, the first location behind the gate.</summary>
	static void StartGatedShop(bool missionsBought = false)
	{
		StartStore();
		if (missionsBought) SmartIAP.CompletePurchaseForTest("missions");
		// Level index 2 is unlocked directly, without any earlier location being finished.
		PlayerInfo.UnlockLevel(2);
		PlayerInfo.CurrentLevel = 2;
		Application.LoadLevel("Shop");
		Harness.Wait(2);
		Harness.ScenesAsked.Clear();
		Harness.Tap("FightButton");
		Harness.Wait(1);
	}

	[Fact]
	public void TheGateOffersTheStoreAndAnAdvertOnlyWhenAnAdIsAvailable()
	{
		StartGatedShop();
		string screen = Commands.Show();
		Assert.Contains("Our army needs funding.", screen);
		Assert.Contains("No ADs available", screen);
		Assert.DoesNotContain("red_off.png", screen);
		Harness.TapText("SHOP");
		Harness.Wait(1);
		Assert.Equal(new[] { "InApps" }, Harness.ScenesAsked);

		// StartGatedShop starts again from a new save while the ad hook stays on. The hook is
		// switched off in finally so later tests begin with no ad.
		AdNetwork.ProvideForTest("rewardedVideoZone");
		try
		{
			StartGatedShop();
			Assert.DoesNotContain("No ADs available", Commands.Show());
			Harness.TapText("ADVERT");
			Harness.Wait(1);
			Assert.Contains("[ad] rewardedVideoZone played", Harness.Log);
			Assert.Equal(new[] { "Game" }, Harness.ScenesAsked);
		}
		finally { AdNetwork.ProvideForTest("rewardedVideoZone", false); }

		StartGatedShop(true);
		// With missions bought, Fight must go straight to Game without the gate.
		Assert.Equal(new[] { "Game" }, Harness.ScenesAsked);
	}

	[Fact]
	public void AnAdvertGivesFreeMedals()
	{
		AdNetwork.ProvideForTest("rewardedVideoZone");
		try
		{
			Harness.Start(Harness.NewPrefs());
			PlayerInfo.UnlockLevel(1);
			PlayerInfo.CurrentLevel = 1;
			Application.LoadLevel("Shop");
			Harness.Wait(2);
			Harness.Tap("ExtraMedalsButton");
			// The advert must grant 100 medals at once and remove its button.
			Assert.Equal(100, PlayerInfo.Score);
			Assert.Null(GameObject.Find("ExtraMedalsButton"));
		}
		finally { AdNetwork.ProvideForTest("rewardedVideoZone", false); }
	}

	[Fact]
	public void SharingGrantsMedalsOnceAndOnlyWhenLoggedIn()
	{
		Harness.Start(Harness.NewPrefs());
		Application.LoadLevel("Shop");
		Harness.Wait(2);
		Harness.Tap("FacebookButton");
		Harness.Wait(1);
		Harness.TapText("YES");
		Harness.Wait(1);
		// Without a login, YES must grant nothing.
		Assert.Equal(0, PlayerInfo.Score);

		SoomlaProfile.LogInForTest(Provider.FACEBOOK);
		try
		{
			Harness.Tap("FacebookButton");
			Harness.Wait(1);
			Harness.TapText("YES");
			Harness.Wait(1);
			// Once logged in, YES must grant 1000 medals, record publishing to Facebook and remove
			// the button.
			Assert.Equal(1000, PlayerInfo.Score);
			Assert.True(PlayerInfo.IsPublishing(Provider.FACEBOOK));
			Assert.Null(GameObject.Find("FacebookButton"));
		}
		finally { SoomlaProfile.LogInForTest(Provider.FACEBOOK, false); }
	}
}
