/*
 * Subscribes InAppsManager's handlers to the billing plug-in's purchase, cancel, refund and
 * restore events.
 */
using UnityEngine;

/// <summary>
/// Hands the billing plug-in's events to the store.
/// </summary>
public class SmartIAPListener : MonoBehaviour {
	private static bool listening;

	void Awake() {
		// Static flag: later instances skip subscribing, so no event reaches a handler twice.
		if (listening) {
			return;
		}
		listening = true;
		SmartIAPAgent.OnPurchaseCompleted += delegate(SmartIAPReceipt receipt) { InAppsManager.OnMarketPurchase(receipt.sku); };
		SmartIAPAgent.OnPurchaseCancelled += InAppsManager.OnMarketPurchaseCancelled;
		SmartIAPAgent.OnItemRefunded += InAppsManager.OnMarketRefund;
		SmartIAPAgent.OnOwnedItemReported += InAppsManager.OnMarketRestore;
	}
}
