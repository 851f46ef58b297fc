// Stand-in for the SmartIAP billing plug-in (Google Play in-app purchases). There is no store here: it answers unpaid.
// A purchase comes back cancelled, nothing is owned, and there is no product data. Only a test's own call
// (the *ForTest methods) makes a purchase complete, refunds one or reports an owned item.
using System;
using UnityEngine;

public enum SmartIAPStoreSelection { GooglePlay }

public class SmartIAPItem
{
	public string title, description, currency;
}

public class SmartIAPReceipt
{
	public string sku;
}

/// <summary>The plug-in's events, which the game's listener hands on.</summary>
public static class SmartIAPAgent
{
	public static event Action<SmartIAPReceipt> OnPurchaseCompleted;
	public static event Action<string> OnPurchaseCancelled;
	public static event Action<string> OnItemRefunded;
	public static event Action<string> OnOwnedItemReported;

	internal static void Completed(string sku) { if (OnPurchaseCompleted != null) OnPurchaseCompleted(new SmartIAPReceipt { sku = sku }); }
	internal static void Cancelled(string sku) { if (OnPurchaseCancelled != null) OnPurchaseCancelled(sku); }
	internal static void Refunded(string sku) { if (OnItemRefunded != null) OnItemRefunded(sku); }
	internal static void Owned(string sku) { if (OnOwnedItemReported != null) OnOwnedItemReported(sku); }
}

public class SmartIAP
{
	static readonly SmartIAP instance = new SmartIAP();
	public static SmartIAP Instance() { return instance; }

	public void Initialize(SmartIAPStoreSelection store, string publicKey, string samsungGroupId, bool testMode, bool showSpinner, string[] consumables, string[] nonConsumables)
	{
		Debug.Log("[billing] no store here: " + (consumables.Length + nonConsumables.Length) + " products unavailable");
	}

	public void Purchase(string sku)
	{
		Debug.Log("[billing] purchase of " + sku + " cancelled: no store");
		SmartIAPAgent.Cancelled(sku);
	}

	public void RestoreCompletedTransactions() { Debug.Log("[billing] nothing to restore"); }
	public float GetItemPrice(string sku) { return 0; }
	public SmartIAPItem GetItemInfo(string sku) { return null; }

	// ---------- test-facing ----------
	public static void CompletePurchaseForTest(string sku) { SmartIAPAgent.Completed(sku); }
	public static void RefundForTest(string sku) { SmartIAPAgent.Refunded(sku); }
	public static void ReportOwnedForTest(string sku) { SmartIAPAgent.Owned(sku); }
}
