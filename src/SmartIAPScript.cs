/*
 * Registers the store's product ids with SmartIAP for Google Play at scene start; these are the
 * same strings InAppsManager and UIInAppItem switch on.
 */
using UnityEngine;

/// <summary>
/// Initializes SmartIAP with the store's consumable and non-consumable products.
/// </summary>
public class SmartIAPScript : MonoBehaviour
{
	public static string[] CONSUMABLES = new string[]
	{
		"medals_10k",
		"medals_25k",
		"medals_50k",
		"medals_80k",
		"medals_125k"
	};
	public static string[] NONCONSUMABLES = new string[]
	{
		"missions",
		"survival",
		"missions_survival",
		"multiplier_3x"
	};

	void Start()
	{
		SmartIAP.Instance().Initialize(
			SmartIAPStoreSelection.GooglePlay,
			"YOUR_GOOGLE_PLAY_PUBLIC_KEY",
			null,
			false,
			true,
			CONSUMABLES,
			NONCONSUMABLES
		);
	}

	void Update()
	{
	}
}
