/*
 * Drives the store scene: Awake publishes the component as a static instance, Start sizes the
 * background, border, title and buttons to the screen, and Update maps keys to leaving the scene,
 * reloading the list or showing a test modal. Store callbacks arrive through the static OnMarket
 * methods, which forward to the instance, change PlayerInfo flags, score and purchased medals,
 * save, and then show a modal or refresh InAppList. The static properties and most static wrappers
 * read instance without a null check, so they need Awake to have run.
 */
using UnityEngine;

public class InAppsManager: MonoBehaviour
{
	public Transform list;
	public Transform background;
	public SpriteBase border;
	public UIToolkit uiManager;
	public UIToolkit modalManager;
	public GameObject backButton;
	public GameObject restoreButton;

	protected bool listVisible;
	protected float listZ;
	protected UIText uiText;
	protected UIText uiTextThin;
	protected UITextInstance title;
	protected float borderWidth;
	protected float borderHeight;
	protected float warmupTime;
	protected float warmupDuration;
	protected bool warmupDone;
	protected float blockInputTime = 0.5f;
	
	/// <summary>
	/// Set in Awake and read by every static member below.
	/// </summary>
	static InAppsManager instance = null;

	
	void Awake()
	{
		instance = this;
	}
	#region static properties
	public static float BorderWidth {get {return instance.borderWidth;}}
	public static float BorderHeight {get {return instance.borderHeight;}}
	public static UIText UiText {get {return instance.uiText;}}
	public static UIText UiTextThin {get {return instance.uiTextThin;}}
	public static UITextInstance Title {get {return instance.title;}}
	public static bool ListVisible {get {return instance.listVisible;}}
	#endregion

	void Start()
	{
		LoadingManager.Reset();
		ScreenInfo.FixUIToolkitCamera(UI.UICamera);
		
		Application.targetFrameRate = 60;
		GameMusic.volumeTo(1.0f, 1.0f);
		Fading.Fade(0.01f, 0.0f);
		
		Vector3 scale = background.localScale;
		scale.x = ScreenInfo.Width;
		background.localScale = scale;
		
		borderWidth = ScreenInfo.Width;
		borderHeight = ScreenInfo.Height;
		if(border != null){border.SetSize(borderWidth, borderHeight);}

		uiText = new UIText(modalManager, "impacto", "impacto.png");
		uiTextThin = new UIText(modalManager, "impacto_thin", "impacto_thin.png");
		title = uiText.addTextInstance(TextManager.Get("STORE"), 0.0f, 0.0f, 0.7f*ScreenInfo.FontFactor, 15, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		title.positionFromCenter(-0.46f, 0.0f);

		listZ = list.position.z;
		
		// Every Button in the scene has its x position stretched by WidthFactor so the layout
		// spans wider screens.
		Button[] buttons = (Button[])FindObjectsOfType(typeof(Button));
		foreach(Button bttn in buttons)
		{
			Vector3 pos = bttn.gameObject.transform.position;
			pos.x *= ScreenInfo.WidthFactor;
			bttn.gameObject.transform.position = pos;
			
			// Back and Restore are also pushed outward by half the width they would gain at the
			// scaled size; e.g. width 100, scale 1, WidthFactor 1.2 gives diff 10, so a button at
			// x -300 moves to -310.
			if(bttn.gameObject.name == "BackButton" || bttn.gameObject.name == "RestoreButton")
			{
				pos = bttn.transform.localScale;
				float scl = pos.x*ScreenInfo.WidthFactor;
				float width = bttn.GetComponent<PackedSprite>().width;
				float diff = width*scl-width;
				diff /= 2.0f;
				pos = bttn.gameObject.transform.position;
				if(pos.x < 0.0f)
				{
					pos.x -= diff;
				}
				else
				{
					pos.x += diff;
				}
				
				bttn.gameObject.transform.position = pos;
			}
		}
		
		PackedSprite back = backButton.GetComponent<PackedSprite>();
		// Playing then pausing leaves the Back animation shown but stopped.
		back.PlayAnim("Back");
		back.PauseAnim();
		
		PackedSprite restore = restoreButton.GetComponent<PackedSprite>();
		restore.DoAnim(TextManager.language);
		
		if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
		{
			warmupDuration = 3.0f;
		}
		else
		{
			warmupDuration = 0.2f;
		}
		
		restore.DoAnim(TextManager.language);
		restoreButton.SetActive(false);
	}

	void Update()
	{
		// Escape clears the list and title, hides the bottom background and locks store input
		// before loading the previous scene.
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			InAppList.ClearItems();
			Title.text = " ";
			
			InAppList.BgBottom.hidden = true;
			
			InAppsInputManager.Locked = true;
			
			LoadingManager.LoadPrevScene();
		}
		if(Input.GetKeyUp(KeyCode.Menu) || Input.GetKeyUp(KeyCode.R))
		{
			InAppList.LoadItemsStatic();
			
		}
		if(Input.GetKeyUp(KeyCode.M))
		{
			InAppList.ShowModal("test", null, "YES", "NO");
		}
	}
	
	public void onMarketPurchase(string pvi)
	{
		Debugger.Log("Going to purchase an item with productId: " + pvi);
		// Medal packs add the store-defined amount to both the score and the purchased-medals
		// total; the combined missions and survival pack also adds 3000 score. An id matching no
		// case changes nothing but is still saved and announced as granted.
		switch(pvi)
		{
		case "medals_10k" :
		case "medals_25k" :
		case "medals_50k" :
		case "medals_80k" :
		case "medals_125k" :
			PlayerInfo.Score += D39StoreAssets.GetItemAmount(pvi);
			PlayerInfo.PurchasedMedals += D39StoreAssets.GetItemAmount(pvi);
			break;
		case "missions" :
			PlayerInfo.MissionsPurchased = true;
			break;
		case "survival" :
			PlayerInfo.SurvivalPurchased = true;
			break;
		case "missions_survival" :
			PlayerInfo.MissionsPurchased = true;
			PlayerInfo.SurvivalPurchased = true;
			PlayerInfo.Score += 3000;
			break;
		case "multiplier_3x" :
			PlayerInfo.Multiplier3xPurchased = true;
			break;
		}
		
		PlayerInfo.Save();
		InAppList.ShowModal(D39StoreAssets.GetName(pvi) + " " + TextManager.Get("granted."), null, "OK", " ");
		// Tells InAppList to reload its items once the player dismisses this modal.
		InAppList.ShouldLoadItemsAfterModal = true;
	}

	public void onMarketPurchaseCancelled(string pvi)
	{
		// Undoes what UIInAppItem.OnBuy set up: fades the list overlay away over 0.2 seconds and
		// releases both input locks.
		InAppList.Fade(0.2f, 0.0f);
		InAppsInputManager.Locked = false;
		InAppList.Locked = false;
	}
	
	public static void OnMarketPurchaseCancelled(string pvi)
	{
		instance.onMarketPurchaseCancelled(pvi);
	}

	public void onMarketRefund(string pvi)
	{
		// name stays empty for medal packs, which selects the plain fade below instead of a refund
		// modal.
		string name = string.Empty;
		switch(pvi)
		{
		case "medals_10k" :
		case "medals_25k" :
		case "medals_50k" :
		case "medals_80k" :
		case "medals_125k" :
			PlayerInfo.Score -= D39StoreAssets.GetItemAmount(pvi);
			PlayerInfo.PurchasedMedals -= D39StoreAssets.GetItemAmount(pvi);
			break;
		case "missions" :
			PlayerInfo.MissionsPurchased = false;
			name = pvi;
			break;
		case "survival" :
			PlayerInfo.SurvivalPurchased = false;
			name = pvi;
			break;
		case "missions_survival" :
			PlayerInfo.MissionsPurchased = false;
			PlayerInfo.SurvivalPurchased = false;
			PlayerInfo.Score -= 3000;
			name = pvi;
			break;
		case "multiplier_3x" :
			PlayerInfo.Multiplier3xPurchased = false;
			name = pvi;
			break;
		}
		
		PlayerInfo.Save();
		// Reloads the list after saving so the items reflect the new flags.
		InAppList.LoadItemsStatic();
		if(name != string.Empty)
		{
			InAppList.ShowModal(D39StoreAssets.GetName(pvi) + " " + TextManager.Get("refunded."), null, "OK", " ");
		}
		else
		{
			InAppList.Fade(0.2f, 0.0f);
		}
	}
	
	public static void OnMarketPurchase(string pvi)
	{
		instance.onMarketPurchase(pvi);
	}

	public static void OnMarketRefund(string pvi)
	{
		instance.onMarketRefund(pvi);
	}

	/// <summary>
	/// Runs after OnMarketRestore has saved the flags, so the reloaded list reflects restored
	/// unlocks.
	/// </summary>
	public void onMarketRestore(string pvi)
	{
		InAppList.LoadItemsStatic();
	}

	public static void OnMarketRestore(string pvi)
	{
		// Unlike the other static callbacks, this one works without a store scene: it updates and
		// saves PlayerInfo first and only refreshes the list when instance is set.
		string name = string.Empty;
		switch(pvi)
		{
		case "missions" :
			PlayerInfo.MissionsPurchased = true;
			name = pvi;
			break;
		case "survival" :
			PlayerInfo.SurvivalPurchased = true;
			name = pvi;
			break;
		case "missions_survival" :
			PlayerInfo.MissionsPurchased = true;
			PlayerInfo.SurvivalPurchased = true;
			PlayerInfo.Score -= 3000;
			PlayerInfo.Score += 3000;
			name = pvi;
			break;
		case "multiplier_3x" :
			PlayerInfo.Multiplier3xPurchased = true;
			name = pvi;
			break;
		case "medals_10k" :
		case "medals_25k" :
		case "medals_50k" :
		case "medals_80k" :
		case "medals_125k" :
			PlayerInfo.Score -= D39StoreAssets.GetItemAmount(pvi);
			PlayerInfo.PurchasedMedals -= D39StoreAssets.GetItemAmount(pvi);
			PlayerInfo.Score += D39StoreAssets.GetItemAmount(pvi);
			PlayerInfo.PurchasedMedals += D39StoreAssets.GetItemAmount(pvi);
			break;
		}
		PlayerInfo.Save();
		if(instance != null)
		{
			instance.onMarketRestore(pvi);
		}
	}
	
	void OnDestroy()
	{
	}
}
