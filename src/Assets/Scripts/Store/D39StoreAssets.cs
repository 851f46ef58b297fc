/*
 * Defines the store's product ids and static helpers that read price, currency, title and
 * description for an id from the SmartIAP singleton. The medal packs are currency packs and the
 * other four ids are non-consumable items. Ownership lives only in the static ownedItems list:
 * SetItemOwned writes it, and IsItemOwned and PurchasedAnything read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class D39StoreAssets {

	public const string MEDAL_CURRENCY_ITEM_ID 			= "currency_medal";
	public const string MEDAL_PACK_10K_PRODUCT_ID		= "medals_10k";
	public const string MEDAL_PACK_25K_PRODUCT_ID		= "medals_25k";
	public const string MEDAL_PACK_50K_PRODUCT_ID		= "medals_50k";
	public const string MEDAL_PACK_80K_PRODUCT_ID		= "medals_80k";
	public const string MEDAL_PACK_125K_PRODUCT_ID		= "medals_125k";

	public const string MISSIONS_PRODUCT_ID				= "missions";
	public const string SURVIVAL_PRODUCT_ID				= "survival";
	public const string MISSIONS_SURVIVAL_PRODUCT_ID	= "missions_survival";
	public const string MULTIPLIER_3X_PRODUCT_ID		= "multiplier_3x";

	// loaded items
	public static bool itemsLoaded = false;
	public static string itemLoadingMsg = null;

	// not so safe way of checking purchased status
	public static List<string> ownedItems = new List<string>();

	public int GetVersion()
	{
		// change if changing asset
		// return 0 for first release
		return 1;
	}



	public static string[] GetCurrencyPacks() 
	{
		// The packs are listed largest first, so callers that show them in this order show the
		// biggest pack at the top.
		return new string [] { 
			MEDAL_PACK_125K_PRODUCT_ID,
			MEDAL_PACK_80K_PRODUCT_ID,
			MEDAL_PACK_50K_PRODUCT_ID,
			MEDAL_PACK_25K_PRODUCT_ID,
			MEDAL_PACK_10K_PRODUCT_ID
		};
	}

	public static string[] GetNonConsumableItems()
	{
		return new string[] {
			MISSIONS_PRODUCT_ID,
			SURVIVAL_PRODUCT_ID,
			MISSIONS_SURVIVAL_PRODUCT_ID,
			MULTIPLIER_3X_PRODUCT_ID
		};
	}

	/// <summary>
	/// Takes the price the IAP layer reports and rounds it to two decimals; Math.Round's default
	/// rounds exact midpoints to the even digit.
	/// </summary>
	public static double GetPrice(string item_id)
	{
		double p = SmartIAP.Instance().GetItemPrice(item_id);
		return Math.Round(p, 2);
	}

	public static int GetItemAmount(string item_id)
	{
		// Maps each medal pack id to the medal count it grants; any other id, including the
		// non-consumables, yields 0.
		switch(item_id) {
		case MEDAL_PACK_10K_PRODUCT_ID:	return 5000;
		case MEDAL_PACK_25K_PRODUCT_ID:	return 8000;
		case MEDAL_PACK_50K_PRODUCT_ID:	return 15000;
		case MEDAL_PACK_80K_PRODUCT_ID:	return 25000;
		case MEDAL_PACK_125K_PRODUCT_ID:return 35000;
		default: return 0;
		}
	}

	public static bool ItemExists(string item_id)
	{
		return false;
	}

	public static string GetCurrency(string item_id)
	{
		// When the IAP layer has no info for the id, "$" is returned so price labels still get a
		// symbol.
		SmartIAPItem item = SmartIAP.Instance().GetItemInfo(item_id);
		if(item == null) {
			return "$";
		}

		return item.currency;
	}

	public static string GetName(string item_id)
	{
		// Unknown ids give an empty name rather than null, so callers can show the result
		// directly.
		SmartIAPItem item = SmartIAP.Instance().GetItemInfo(item_id);
		if(item == null) {
			return string.Empty;
		}

		// get rid of (Defense 39)
		return item.title.Replace(" (Defense 39)", string.Empty);
	}

	public static string GetDescription(string item_id)
	{
		SmartIAPItem item = SmartIAP.Instance().GetItemInfo(item_id);
		if(item == null) {
			return string.Empty;
		}

		// get rid of (Defense 39)
		return item.description.Replace(" (Defense 39)", string.Empty);
	}

	/// <summary>
	/// Adding checks Contains first, so each id is stored at most once and a single Remove fully
	/// clears it. Clearing an id that is not in the list changes nothing.
	/// </summary>
	public static void SetItemOwned(string item, bool owned = true) 
	{
		if(!owned) {
			ownedItems.Remove(item);
		}
		else if(!ownedItems.Contains(item)) {
			ownedItems.Add(item);
		}
	}

	public static bool IsItemOwned(string item) 
	{
		return ownedItems.Contains(item);
	}

	public static bool PurchasedAnything()
	{
		if(ownedItems == null) {
			return false;
		}

		return ownedItems.Count > 0;
	}
}
