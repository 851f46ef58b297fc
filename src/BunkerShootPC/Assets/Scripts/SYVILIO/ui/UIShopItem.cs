/*
 * Draws one shop row for a ShopItem in a given slot and turns taps on it into buy, upgrade or
 * equip actions. SetItem reads the owned level from PlayerInfo, then SetIcon, SetName, SetButtons,
 * SetPrice and SetStars create their sprites and text on first use, start them at alpha zero and
 * record them in children, so AlphaTo, tweenAlphaTo and Remove can fade or dispose the whole row.
 * SetSlot and the text and textThin fields must be set before SetItem, since every status lookup
 * and label depends on them. OnBuy only opens a ShopList modal; AfterBuy records the purchase,
 * equips the item and plays UpgradeAnim's star flight.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIShopItem : UIFadingButton
{
	/// <summary>
	/// Sentinel price that SetItem passes to SetPrice when the next level is not available;
	/// SetPrice tests it before its generic negative branch, so it shows "???" and the LOCKED label
	/// instead of MAX.
	/// </summary>
	protected static int UPGRADE_LOCKED = -1234;
	/// <summary>
	/// Colours are 0–255 components divided by 255; the name colour is also used for the bunker-mod
	/// description label.
	/// </summary>
	public static Color nameCol = new Color(225.0f/ 255.0f, 245.0f/ 255.0f, 156.0f/ 255.0f);
	public static Color priceGreenCol = new Color(164.0f/ 255.0f, 1.0f, 89.0f/ 255.0f);
	public static Color priceRedCol = new Color(222.0f/ 255.0f, 60.0f/ 255.0f, 45.0f/ 255.0f);
	public static Color priceNeutralCol = new Color(72.0f/ 255.0f, 108.0f/ 255.0f, 115.0f/ 255.0f);
	public static Color darkGreenCol = new Color(50.0f/ 255.0f, 150.0f/ 255.0f, 20.0f/ 255.0f);
	
	/// <summary>
	/// Status colours picked by SetColor: green when purchased, yellow when the next level is
	/// affordable, red when it is not, and the locked colour for locked items.
	/// </summary>
	public static Color iconGreenCol = new Color(182.0f/ 255.0f, 241.0f/ 255.0f, 101.0f/ 255.0f);
	public static Color iconYellowCol = new Color(244.0f/ 255.0f, 211.0f/ 255.0f, 41.0f/ 255.0f);
	public static Color iconRedCol = new Color(238.0f/ 255.0f, 118.0f/ 255.0f, 109.0f/ 255.0f);
	public static Color iconLockedCol = new Color(53.0f/ 255.0f, 86.0f/ 255.0f, 82.0f/ 255.0f);
	
	/// <summary>
	/// Text atlases used to create every label; both must be assigned before SetItem runs.
	/// </summary>
	public UIText text;
	public UIText textThin;
	
	public ShopItem shopItem;
	/// <summary>
	/// Owned level read from PlayerInfo; OnBuy treats -1 as not yet bought, and the level offered
	/// for purchase is always itemLevel + 1.
	/// </summary>
	public int itemLevel;
	
	/// <summary>
	/// Slot passed to every PlayerInfo unlock, purchase, equip and level lookup, so SetSlot has to
	/// run before SetItem.
	/// </summary>
	public SlotEnum slot;
	
	public UISprite iconBg;
	public UISprite icon;
	public UISprite iconEquipped;
	public UISprite iconBuy;
	
	public UISprite iconInfantry;
	public UISprite iconVehicle;
	/// <summary>
	/// Sized to five in the constructor; SetStars fills the empty entries lazily and redraws all
	/// five on each call.
	/// </summary>
	public UISprite[] starsInfantry;
	public UISprite[] starsVehicle;
	
	public UITextInstance name;
	public UITextInstance nameLvl;
	public UITextInstance price;
	
	public UITextInstance buyText;
	public UITextInstance equipText;
	
	public UITextInstance debug;
	
	public UIFadingButton equip;
	public UIFadingButton buy;
	
	/// <summary>
	/// Holds every sprite, button and text instance this row creates, so fading and Remove can
	/// reach them.
	/// </summary>
	protected List<UIObject> children;
	
	/// <summary>
	/// Uses UI.firstToolkit and, through the next overload, depth 1.
	/// </summary>
	public static UIShopItem create(string filename, string highlightedFilename, int xPos, int yPos, float fadeTime)
	{
		return create( UI.firstToolkit, filename, highlightedFilename, xPos, yPos, fadeTime );
	}
	
	public static UIShopItem create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, float fadeTime)
	{
		return create ( manager, filename, highlightedFilename, xPos, yPos, 1, fadeTime );
	}
	
	/// <summary>
	/// The frame takes its size from the normal texture; the highlighted texture only contributes
	/// its UV rectangle.
	/// </summary>
	public static UIShopItem create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth, float fadeTime)
	{
		UITextureInfo textureInfo = manager.textureInfoForFilename( filename );
		Rect frame = new Rect( xPos, yPos, textureInfo.frame.width, textureInfo.frame.height );	
		UITextureInfo highlightedInfo = manager.textureInfoForFilename( highlightedFilename );
		return new UIShopItem( manager, frame, depth, textureInfo.uvRect, highlightedInfo.uvRect, fadeTime );	
	}
	
	/// <summary>
	/// Only the child list and the two star arrays are allocated here; the other visuals are
	/// created by the Set methods.
	/// </summary>
	public UIShopItem(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe, float fadeTime) : base(manager, frame, depth, uvFrame, highlightedUVframe, fadeTime)
	{
		children = new List<UIObject>();
		
		starsInfantry = new UISprite[5];
		starsVehicle = new UISprite[5];
	}
	
	public void SetSlot(SlotEnum sl)
	{
		slot = sl;
	}
	
	/// <summary>
	/// Unlock is tested first, so a locked item gets the locked colour even if it was purchased.
	/// Affordability is checked for the next level. Unity's three-argument Color has alpha 1, so
	/// the returned colour is fully opaque.
	/// </summary>
	protected Color SetColor(UIObject obj)
	{
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			obj.color = iconLockedCol;
			return obj.color;
		}
		
		if (PlayerInfo.IsItemPurchased(shopItem.id, slot))
		{
			obj.color = iconGreenCol;
		}
		else
		{
			if (PlayerInfo.CanAffordItem(shopItem, itemLevel + 1))
			{
				obj.color = iconYellowCol;
			}
			else
			{
				obj.color = iconRedCol;
			}
		}
		
		return obj.color;
	}
	
	protected void SetIcon(string ic)
	{
		// Square icon side is 0.656 of the row height; the equip button width and the equipped
		// overlay reuse the same factor.
		float iconSize = this.height * 0.656f;

		// Background and icon are built once and left at alpha zero; a later fade makes them
		// visible.
		if (iconBg == null)
		{
			iconBg = new UISprite();
			manager.addSprite( iconBg );
			iconBg.setAlpha(0.0f);
			iconBg.zIndex = 35.0f;
			iconBg.setSize( iconSize, iconSize );
			iconBg.parentUIObject = this;
			iconBg.setSpriteImage("item_icon_bckrnd.png");
			iconBg.positionFromTopLeft(0.045f, 0.05f);
			children.Add( iconBg );
		}	
		
		if (icon == null)
		{
			icon = new UISprite();
			manager.addSprite( icon );
			icon.setAlpha(0.0f);
			icon.zIndex = 30.0f;
			icon.setSize( iconSize, iconSize );
			icon.parentUIObject = this;
			icon.positionFromTopLeft(0.045f, 0.05f);
			children.Add( icon );
		}	
		
		// Locked items always show the lock image instead of the item's own icon.
		if (PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			icon.setSpriteImage( ic );
		}
		else
		{
			icon.setSpriteImage( "icon_locked.png" );
		}
		
		// SetColor writes an opaque colour to the background, so its alpha is cleared again right
		// after to keep it hidden until the row fades in.
		Color nt = SetColor(iconBg);
		iconBg.setAlpha(0.0f);
		
		// The row itself is tinted with the status colour only when unlocked; locked rows keep
		// their current colour.
		if (PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			color = nt;
		}
	}
	
	/// <summary>
	/// Builds the upper-cased name with an optional level suffix shown one-based, e.g. itemLevel 0
	/// gives "(lvl 1)". A negative level, meaning not owned, gets no suffix.
	/// </summary>
	protected void SetName(string nam, int level)
	{
		if (name == null)
		{
			name = text.addTextInstance(nam, 0, 0, 0.45f * ScreenInfo.FontFactor, 35, nameCol, UITextAlignMode.Left, UITextVerticalAlignMode.Top);       
			name.setAlpha(0.0f);
			name.parentUIObject = this;
			name.positionFromCenter( -0.31f, 0.14f );
			children.Add(name);
		}
		
		SetColor(name);
		name.text = nam;
		
		if (level >= 0)
		{
			// Count is the length before the suffix, so for "TANK" indices 0–3 keep the status
			// colour from SetColor and every suffix character from index 4 is dark green.
			int count = name.text.Length;
			name.text += " (" + TextManager.Get("lvl") + " " + (level + 1) + ")";
			
			Color[] cols = new Color[name.text.Length];
			for(int i = 0; i < count; i++)
			{
				cols[i] = name.color;
			}
			
			for(int i = count; i < name.text.Length; i++)
			{
				cols[i] = darkGreenCol;
			}
			
			name.setColorPerLetter( cols );
		}
		
		// Horizontal scale is reset to the screen width factor on every call.
		Vector3 s = name.localScale;
		s.x = ScreenInfo.WidthFactor;
		name.localScale = s;

		// A locked item's text is still assigned but then cleared, so no name is drawn.
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			name.clear();
		}
	}
	
	/// <summary>
	/// The price label is parented to the buy button, so SetButtons must have created buy first;
	/// SetItem calls them in that order.
	/// </summary>
	protected void SetPrice(int pric)
	{
		if (price == null)
		{
			price = textThin.addTextInstance( pric.ToString(), 0, 0, 0.7f * ScreenInfo.FontFactor, 30, priceGreenCol, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
			price.parentUIObject = buy;
			price.positionFromCenter( 0.06f, 0.125f);
			children.Add(price);
		}	
		
		// Locked items show "???" in the neutral colour and return before the buy label is
		// touched.
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			price.color = priceNeutralCol;
			price.text = "???";
			price.setAlpha(0.0f);
			return;
		}
		
		// The sentinel must be checked before the general negative case, because it is negative
		// too; any other negative price shows MAX.
		if (pric == UPGRADE_LOCKED) 
		{
			
			buyText.text = TextManager.Get( "LOCKED" );
			price.text = "???";
		}
		else if (pric < 0)
		{
			price.text = TextManager.Get( "MAX" );
		}
		else
		{
			price.text = pric.ToString();
		}
		
		// Red only when the price is above the current score, e.g. 500 against a score of 300;
		// negative values never exceed it, so sentinel and MAX stay neutral.
		if (pric > PlayerInfo.Score)
		{
			price.color = priceRedCol;
		}
		else
		{
			price.color = priceNeutralCol;
		}
		
		// Alpha is zeroed on every call, so the label only appears after a fade.
		price.setAlpha(0.0f);
	}
	
	/// <summary>
	/// Creates the equip button, buy button with its label, and the equipped overlay once each;
	/// bunker mods use language-suffixed images for equip and the overlay.
	/// </summary>
	protected void SetButtons()
	{
		if (equip == null)
		{
			if (slot == SlotEnum.BUNKER_MOD)
			{
				equip = UIFadingButton.create(manager, "bttn_equip_" + TextManager.language + ".png", "bttn_equip_highlighted_" + TextManager.language + ".png", 0, 0, 38, 0.25f);
			}
			else
			{
				equip = UIFadingButton.create(manager, "bttn_equip.png", "bttn_equip_highlighted.png", 0, 0, 38, 0.25f);
			}
			equip.setSize( this.height * 0.656f, this.height * 0.3f );
			equip.parentUIObject = this;
			equip.positionFromBottomLeft(0.05f, 0.05f );
			
			// Removing before adding keeps OnEquip subscribed at most once.
			equip.onTouchUpInside -= OnEquip;
			equip.onTouchUpInside += OnEquip;
			equip.setAlpha(0.0f);
			equip.zIndex = 38.0f;
			children.Add( equip );
		}
		
		if (buy == null)
		{
			buy = UIFadingButton.create(manager, "bttn_buy.png", "bttn_buy_2.png", 0, 0, 40, 0.25f);
			buy.setSize( this.width * 0.47f, this.height * 0.33f );
			buy.parentUIObject = this;
			
			buy.positionFromBottomRight(0.02f, 0.06f);
			
			buy.onTouchUpInside += OnBuy;
			buy.setAlpha(0.0f);
			children.Add( buy );	
			
			// buyText is created together with buy, and SetPrice writes to it for the
			// locked-upgrade case, so this method has to run before SetPrice.
			buyText = textThin.addTextInstance( TextManager.Get( "BUY" ), 0, 0, 0.55f * ScreenInfo.FontFactor, 30, Color.black, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
			buyText.parentUIObject = buy;
			buyText.positionFromCenter( 0.04f, -0.24f);
			buyText.setAlpha(0.0f);
			children.Add(buyText);
		}

		if (iconEquipped == null)
		{
			iconEquipped = new UISprite();
			manager.addSprite( iconEquipped );
			iconEquipped.zIndex = 20.0f;
			iconEquipped.setSize( this.height * 0.656f, this.height * 0.656f );
			iconEquipped.parentUIObject = this;
			iconEquipped.positionFromTopLeft(0.045f, 0.05f);
			
			if (slot == SlotEnum.BUNKER_MOD)
			{
				iconEquipped.setSpriteImage("equipped_" + TextManager.language + ".png");
			}
			else
			{
				iconEquipped.setSpriteImage("equipped.png");
			}
			iconEquipped.setAlpha(0.0f);
			children.Add( iconEquipped );
		}	
		
		// Buy label: cleared for an owned item at max level, UPGRADE at 0.8 horizontal scale for
		// an owned item below max, BUY for unlocked unowned items, cleared for locked ones.
		if (PlayerInfo.IsItemPurchased(shopItem.id, slot))
		{
			if (itemLevel == shopItem.MaxLevel)
			{
				buyText.clear();
			}
			else	
			{
				buyText.text = TextManager.Get( "UPGRADE" );
				Vector3 s = buyText.localScale;
				s.x = 0.8f;
				buyText.localScale = s;
			}
		}
		else if (PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			buyText.text = TextManager.Get( "BUY" );
		}
		else
		{
			buyText.clear();
		}
	}
	
	/// <summary>
	/// Shows either the equipped overlay or the equip button. A purchased bunker mod always shows
	/// the overlay whatever equipped says. equip and iconEquipped are used without checks here, so
	/// SetButtons must have run first; refresh makes ShopList redraw its items afterwards.
	/// </summary>
	public void SetEquipped(bool equipped, bool refresh = false)
	{
		Debug.Log ( shopItem.id + ": " + equipped );
		
		if (shopItem.slot == SlotTypeEnum.BUNKER_MOD && PlayerInfo.IsItemPurchased(shopItem.id, SlotEnum.BUNKER_MOD))
		{
			iconEquipped.hidden = false;
			if (equipText != null)
			{
				equipText.hidden = true;
			}
			
			equip.hidden = true;
			equip.disabled = true;
		}
		else if (equipped)
		{
			iconEquipped.hidden = false;
			if (equipText != null)
			{
				equipText.hidden = true;
			}
			
			equip.hidden = true;
			equip.disabled = true;
		}
		else
		{
			if (iconEquipped != null)
			{
				iconEquipped.hidden = true;

				// Unequipped but owned items get a visible, enabled equip button; unowned ones
				// have it hidden.
				if (PlayerInfo.IsItemPurchased(shopItem.id, slot))
				{
					if (equipText != null)
					{
						equipText.hidden = false;
					}
					
					equip.hidden = false;
					equip.disabled = false;
				}
				else
				{
					if (equipText != null)
					{
						equipText.hidden = true;
					}
					
					equip.hidden = true;
					equip.disabled = false;
				}
			}
			
			if (iconBuy != null)
			{
				iconBuy.hidden = PlayerInfo.IsItemPurchased(shopItem.id, slot);
			}
		}
		
		// Every call moves the equip button to depth 25, replacing the 38 set when it was created.
		equip.zIndex = 25.0f;

		// A hidden equip button also gets alpha zero, so OnEquip and OnEquipOrBuy, which test
		// alpha, treat it as absent.
		if (equip.hidden)
		{
			equip.setAlpha( 0.0f );
		}

		if (refresh)
		{
			ShopList.RefreshItems();
		}
	}

	/// <summary>
	/// Draws five star sprites from two counts where one sprite holds two units: red is the count
	/// at the current level, yellow the count at the next. Trace red 3, yellow 6: r 3, y 3; star 0
	/// full (r 1), star 1 gold-half-red (r 0, y 2), star 2 gold (y 0), stars 3–4 empty.
	/// </summary>
	protected void SetStars(int red, int yellow, bool infantry, bool resetAlpha = false)
	{
		// Locked items get no stars and no infantry or vehicle icons.
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			return;
		}
		
		UISprite[] stars;
		if (infantry)
		{
			stars = starsInfantry;
		}
		else
		{
			stars = starsVehicle;
		}
		
		int r = red;
		int y = yellow - red;
		
		// Infantry uses a negative base offset and vehicles a positive one, each star adding
		// offsetY; a width of 1000 gives a base of ±0.25 and a step of 0.07.
		float posY = infantry ? -1 : 1;
		posY *= 0.00025f * this.width;
		float offsetY = 0.00007f * this.width;
		
		for(int i = 0; i < stars.Length; i++)
		{
			bool needAdd = false;
			
			if (stars[i] == null)
			{
				stars[i] = new UISprite();
				manager.addSprite( stars[i] );
				needAdd = true;
			}
			
			// Stars start invisible unless resetAlpha is set, which UpgradeAnim uses to show them
			// immediately.
			stars[i].setAlpha(0.0f);
			stars[i].zIndex = 30.0f;
			if (r > 0)
			{
				if (r > 1)
				{
					stars[i].setSpriteImage( "star_full.png" );
					r -= 2;
				}
				else
				{
					if (y > 0)
					{
						stars[i].setSpriteImage( "star_gold_half_red.png" );
						y -= 1;
					}
					else
					{
						stars[i].setSpriteImage( "star_half.png" );
					}
					r -= 1;
				}
			}
			else if (y > 0)
			{
				if (y > 1)
				{
					stars[i].setSpriteImage( "star_gold.png" );
					y -= 2;
				}
				else
				{
					stars[i].setSpriteImage( "star_gold_half.png" );
					y -= 1;
				}
			}
			else
			{
				stars[i].setSpriteImage( "star_empty.png" );
			}
			
			stars[i].setSize( 0.036f * this.width, 0.036f * this.width  );
			stars[i].parentUIObject = this;
			
			stars[i].positionFromCenter( 0.1f, posY + i * offsetY );
			
			if (needAdd)
			{
				children.Add( stars[i] );
			}
			
			if (resetAlpha)
			{
				stars[i].setAlpha( 1.0f );
			}
		}
		
		// The type icons are created once, after the first star row is drawn.
		if (iconInfantry == null)
		{
			iconInfantry = new UISprite();
			manager.addSprite( iconInfantry );
			iconInfantry.zIndex = 20.0f;
			iconInfantry.setSize( this.height * 0.364f, this.height * 0.26f );
			iconInfantry.parentUIObject = this;
			iconInfantry.positionFromCenter(-0.1f, -0.03f);
			iconInfantry.setSpriteImage("infantry.png");
			iconInfantry.setAlpha(0.0f);
			children.Add( iconInfantry );
		}
		
		if (iconVehicle == null)
		{
			iconVehicle = new UISprite();
			manager.addSprite( iconVehicle );
			iconVehicle.zIndex = 20.0f;
			iconVehicle.setSize( this.height * 0.364f, this.height * 0.26f );
			iconVehicle.parentUIObject = this;
			iconVehicle.positionFromCenter(-0.1f, 0.27f);
			iconVehicle.setSpriteImage("vehicle.png");
			iconVehicle.setAlpha(0.0f);
			children.Add( iconVehicle );
		}
	}
	
	/// <summary>
	/// Main entry point: loads the level, then builds the row in the order the parts depend on each
	/// other. currentLev lifts -1 to 0 and maxLev caps the next level, e.g. itemLevel 2 with
	/// MaxLevel 3 gives 2 and 3, while itemLevel 3 gives 3 and 3, so no extra yellow stars.
	/// </summary>
	public void SetItem(ShopItem item)
	{
		shopItem = item;
		itemLevel = PlayerInfo.GetItemLevel( item.id, slot );
		
		SetIcon( item.icon );
		SetName( item.Name().ToUpper(), itemLevel );
		
		SetButtons();
		
		if (item.IsLevelAvailable(itemLevel + 1))
		{
			SetPrice( item.PriceAtLevel( itemLevel + 1 ) );
		}
		else
		{
			SetPrice( UPGRADE_LOCKED );
		}
		
		SetEquipped ( PlayerInfo.IsItemEquipped( item.id, slot ), false);
		
		int currentLev = Mathf.Max( itemLevel, 0 );
		int maxLev = Mathf.Min( itemLevel + 1, item.MaxLevel );
		
		if (item.slot != SlotTypeEnum.BUNKER_MOD)
		{
			SetStars( item.StarsInfAtLevel( currentLev ), item.StarsInfAtLevel( maxLev ), true, false);
			SetStars( item.StarsVehAtLevel( currentLev ), item.StarsVehAtLevel( maxLev ), false, false);
		}
		else
		{
			// Bunker mods get a description label instead of stars, and locked ones get neither.
			if (!PlayerInfo.IsItemUnlocked(item.id, slot))
			{
				return;
			}
			
			string modText = TextManager.Get("More bunker hit points.");
			if (item.id == "bunker_walls")
			{
				modText = TextManager.Get("Bunker receives less damage.");
			}
			
			UITextInstance modLabel = text.addTextInstance(modText, 0, 0, 0.38f * ScreenInfo.FontFactor, 31, nameCol, UITextAlignMode.Left, UITextVerticalAlignMode.Top);       
			modLabel.setAlpha(0.0f);
			modLabel.parentUIObject = this;
			modLabel.positionFromCenter( -0.05f, 0.13f );
			children.Add(modLabel);
			
			SetColor( modLabel );
		}
	}
	
	/// <summary>
	/// -1 means no finger is tracked; the first finger to touch is kept until it lifts.
	/// </summary>
	private int fingerId = -1;
	
	public override void onTouchBegan(Touch touch, Vector2 touchPos)
	{
		Debug.Log ( shopItem.name + ": " + iconEquipped.hidden );
		base.onTouchBegan(touch, touchPos);
		if (fingerId == -1)
		{
			fingerId = touch.fingerId;
		}
		Debug.Log ( shopItem.name + ": " + iconEquipped.hidden );
	}
	
	/// <summary>
	/// Only the tracked finger, in the Ended phase, triggers an action, and only if it lifted
	/// inside the row; tracking then resets.
	/// </summary>
	public override void onTouchEnded(Touch touch, Vector2 pos, bool wasInside)
	{
		Debug.Log ( shopItem.name + ": " + iconEquipped.hidden );
		
		if (touch.fingerId == fingerId && touch.phase == TouchPhase.Ended)
		{
			Debug.Log ("jea");
			if (wasInside) OnEquipOrBuy ( this );
			fingerId = -1;
		}
	}
	
	/// <summary>
	/// Unowned items go to OnBuy. For owned ones, a visible, non-transparent equipped overlay with
	/// the equip button hidden or transparent means the tap is an upgrade; otherwise it goes to
	/// OnEquip, which applies its own guards.
	/// </summary>
	public void OnEquipOrBuy( UIObject sender )
	{ 
		if (!PlayerInfo.IsItemPurchased(shopItem.id, slot))
		{
			OnBuy( sender );
		}
		else
		{
			Debug.Log ( "oneorb" );
			
			if (!iconEquipped.hidden)
			{
				if (iconEquipped.color.a > 0.0f)
				{
					if (equip.hidden || equip.color.a == 0.0f)
					{
						OnBuy( sender );
						return;
					}
				}
			}
			
			OnEquip( sender );
		}
	}
	
	/// <summary>
	/// Stops early when input is locked, the list is hidden, the item is maxed or locked. Otherwise
	/// it opens one of three modals: later-location notice, buy or upgrade confirmation, or the
	/// medal offer. The click sound plays for the last two only.
	/// </summary>
	public void OnBuy( UIObject sender )
	{ 
		if (ShopInputManager.Locked)
		{
			return;
		}
		
		if (!ShopManager.ListVisible)
		{
			return;
		}
		
		if (itemLevel == shopItem.MaxLevel)
		{
			return;
		}
		
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			return;
		}
		
		// Any previous upgrade flight and smash tween are killed and the star hidden before a new
		// modal, so an old animation cannot keep running.
		ShopList.ResetUpgradeStar();
		Go.killAllTweensWithTarget ( ShopList.UpgradeStar );
		Go.killAllTweensWithTarget ( ShopList.UpgradeSmash );
		ShopList.UpgradeStar.gameObject.SetActiveRecursively( false );

		if (!shopItem.IsLevelAvailable(itemLevel + 1))
		{
			ShopList.itemLocked = true;
			
			ShopList.SetDisableButton ( false, false );
			
			ShopList.ShowModal( TextManager.Get("Further upgrades will be available in later locations"), this, "OK", " ", 28, 0.0f, 0.0f );
			return;
		}
		
		if (PlayerInfo.CanAffordItem(shopItem, itemLevel + 1))
		{
			ShopList.SetDisableButton ( false, false );
			
			// A level of -1 means the item is not owned yet, so the text asks to buy rather than
			// upgrade.
			if (itemLevel == -1)
			{
				ShopList.ShowModal( TextManager.Get("Do you really want to buy") + " " + shopItem.Name() + " " + TextManager.Get("for") + " " + shopItem.PriceAtLevel( itemLevel + 1 ) + " " + TextManager.Get("medals")  + "?", this, "YES", "NO", 28, 0.0f, 0.0f );
			}
			else
			{
				ShopList.ShowModal( TextManager.Get("Do you really want to upgrade") + " " + shopItem.Name() + " " + TextManager.Get("for") + " " + shopItem.PriceAtLevel( itemLevel + 1 ) + " " + TextManager.Get("medals")  + "?", this, "YES", "NO", 28, 0.0f, 0.0f );
			}
		}
		else
		{
			ShopManager.ShakeMedals();
			
			SoundManager.PlaySound("zonk");
			
			ShopList.openInapps = true;
			ShopList.SetDisableButton ( false, false );
			ShopList.ShowModal( TextManager.Get("Need more medals? Get them now!"), this, "YES", "NO" , 28, 0.0f, 0.0f);
		}
		
		SoundManager.PlayClickSound();
	}
	
	/// <summary>
	/// Buys the next level, equips it, shows the new score and refreshes the list before hiding the
	/// modal; UpgradeAnim then reads itemLevel as it stands after the refresh.
	/// </summary>
	public void AfterBuy()
	{
		PlayerInfo.PurchaseItem( shopItem, itemLevel + 1, slot );
		PlayerInfo.EquipItem( shopItem.id, slot );
		
		ShopManager.MedalsText = PlayerInfo.Score.ToString();
		ShopList.RefreshItems();
				
		ShopList.SetAlpha ( 0.0f );
		ShopList.HideModal();
		
		UpgradeAnim();
	}
	
	/// <summary>
	/// Flies the upgrade star to the star rows that changed. prevLev is kept at -1 or above;
	/// currentLev and maxLev are capped at MaxLevel. Both rows are first redrawn visible showing
	/// previous against current level.
	/// </summary>
	public void UpgradeAnim()
	{
		ShopList.ResetUpgradeStar();
		if (shopItem.slot == SlotTypeEnum.BUNKER_MOD)
		{
			return;
		}
		ShopList.UpgradeStar.gameObject.SetActiveRecursively( true );
		int prevLev = Mathf.Max( itemLevel - 1, -1 );
		int currentLev = Mathf.Min( itemLevel, shopItem.MaxLevel );
		int maxLev = Mathf.Min( itemLevel + 1, shopItem.MaxLevel );

		SetStars( shopItem.StarsInfAtLevel( prevLev ), shopItem.StarsInfAtLevel( currentLev ), true, true);
		SetStars( shopItem.StarsVehAtLevel( prevLev ), shopItem.StarsVehAtLevel( currentLev ), false, true);
		
		bool infantryChange = shopItem.StarsInfAtLevel( prevLev ) < shopItem.StarsInfAtLevel( currentLev );
		bool vehicleChange = shopItem.StarsVehAtLevel( prevLev ) < shopItem.StarsVehAtLevel( currentLev );
		
		// At level 0 both rows count as changed, so the star visits both.
		if (currentLev == 0)
		{
			infantryChange = true;
			vehicleChange = true;
		}
		
		TweenChain chain = new TweenChain();
		
		chain.appendDelay(0.2f);
		
		// The third star's position is offset by half the screen size minus half a star on each
		// axis before serving as the flight target.
		Vector3 posInf = starsInfantry[2].position;
		posInf.x -= ScreenInfo.Width / 2.0f - starsInfantry[0].width / 2.0f;
		posInf.y += ScreenInfo.Height / 2.0f - starsInfantry[0].height / 2.0f;
		
		Vector3 posVeh = starsVehicle[2].position;
		posVeh.x -= ScreenInfo.Width / 2.0f - starsInfantry[0].width / 2.0f;
		posVeh.y += ScreenInfo.Height / 2.0f - starsVehicle[0].height / 2.0f;
		
		// Ten nodes with factor (i + 2) / 10, from 0.2 to 1.1: x overshoots the target by 10% at
		// the last node, while y is scaled by 1.1 and capped at 1, reaching the target at node 8.
		// The infantry target is used when infantry changed, otherwise the vehicle one.
		Vector3[] nodes = new Vector3[10];
		
		for(int i = 0; i < nodes.Length; i++)
		{
			Vector3 off = (infantryChange ? posInf : posVeh) - ShopList.UpgradeStar.position;
			float factor = (i + 2) * 1.0f / nodes.Length;
			float x = ShopList.UpgradeStar.position.x + off.x * factor;
			float y = ShopList.UpgradeStar.position.y + off.y * Mathf.Min(1.0f, factor * 1.1f);
			nodes[i] = new Vector3(x, y, posInf.z);
		}
		
		GoSpline spline = new GoSpline( nodes, false );
		
		// After 0.7 s along the spline, the reached row is redrawn as current against next level
		// and the smash plays a two-pass ping-pong at a random whole angle from 180 to 359
		// degrees.
		chain.append( new Tween(ShopList.UpgradeStar, 0.7f, new TweenConfig().positionPath( spline, false, LookAtType.None ).setEaseType( EaseType.CubicOut ).onComplete(
			(tween) =>
			{
				if (infantryChange)
				{
					SetStars( shopItem.StarsInfAtLevel( currentLev ), shopItem.StarsInfAtLevel( maxLev ), true, true);
				}
				else
				{
					SetStars( shopItem.StarsVehAtLevel( currentLev ), shopItem.StarsVehAtLevel( maxLev ), false, true);
				}
				
				Go.to( ShopList.UpgradeSmash, 0.2f, new TweenConfig().materialColor( new Color(1.0f, 1.0f, 1.0f, 0.5f) ).scale( new Vector3(4.0f, 4.0f, 0.0f) , false).localRotation(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(180, 360)) , false).setIterations( 2 ).setLoopType( LoopType.PingPong ) );
			}
			
		) ) );
		
		chain.appendDelay(0.2f);
		
		// Only when both rows changed does the star continue from the infantry row to the vehicle
		// row.
		if (infantryChange && vehicleChange)
		{
			chain.append( new Tween(ShopList.UpgradeStar, 0.5f, new TweenConfig().setEaseType( EaseType.CircInOut ).position( posVeh, false ).onComplete(
				(tween) =>
				{
					SetStars( shopItem.StarsVehAtLevel( currentLev ), shopItem.StarsVehAtLevel( maxLev ), false, true);
					Go.to( ShopList.UpgradeSmash, 0.2f, new TweenConfig().materialColor( new Color(1.0f, 1.0f, 1.0f, 0.5f) ).scale( new Vector3(4.0f, 4.0f, 0.0f) , false).localRotation(new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(180, 360)) , false).setIterations( 2 ).setLoopType( LoopType.PingPong ) );
				} ) ) );
			
			chain.appendDelay(0.2f);
		}
		
		// Three relative moves with a net shift of minus one screen width and plus one screen
		// height.
		chain.append( new Tween(ShopList.UpgradeStar, 0.5f, new TweenConfig().setEaseType( EaseType.CircInOut ).position( new Vector3(ScreenInfo.Width, 0.0f, 0.0f), true  ) ) );
		chain.append( new Tween(ShopList.UpgradeStar, 0.1f, new TweenConfig().setEaseType( EaseType.CircInOut ).position( new Vector3(0.0f, ScreenInfo.Height, 0.0f), true  ) ) );
		chain.append( new Tween(ShopList.UpgradeStar, 0.1f, new TweenConfig().setEaseType( EaseType.CircInOut ).position( new Vector3(-ScreenInfo.Width * 2.0f, 0.0f, 0.0f), true  ) ) );
		
		chain.play();
	}
	
	/// <summary>
	/// Equips only when the list is shown, the equip button is visible, opaque and enabled, the
	/// item is unlocked and its current level is available; SetEquipped then refreshes the list.
	/// </summary>
	public void OnEquip( UIObject sender )
	{
		if (!ShopManager.ListVisible)
		{
			return;
		}

		if (equip.hidden || equip.color.a == 0.0f || equip.disabled)
		{
			return;
		}
		
		if (!PlayerInfo.IsItemUnlocked(shopItem.id, slot))
		{
			return;
		}

		if (!shopItem.IsLevelAvailable(itemLevel))
		{
			return;
		}
		
		PlayerInfo.EquipItem( shopItem.id, slot );
		
		SetEquipped ( true, true);
		
		SoundManager.PlayClickSound();
	}
	
	/// <summary>
	/// Removes the highlight sprite, clears name and price, then removes child sprites from the
	/// toolkit and clears child text instances.
	/// </summary>
	public void Remove()                  
	{                                                    
		manager.removeElement( highlightedSprite );
		
		name.clear();
		price.clear();
		
		foreach(UIObject c in children)
		{
			UITouchableSprite b = c as UITouchableSprite;
			
			if (b != null)
			{
				manager.removeElement( b );
			}
			
			UISprite s = c as UISprite;
			
			if (s != null)
			{
				manager.removeElement( s );
			}
			
			UITextInstance t = c as UITextInstance;
			
			if (t != null)
			{
				t.clear();
			}
		}
	}
	
	/// <summary>
	/// Sets the row alpha and every visible child's alpha at once. Hidden sprites are skipped so
	/// they stay invisible; multi-colour text such as a name with a level suffix gets each letter's
	/// alpha changed so its per-letter colours survive.
	/// </summary>
	public void AlphaTo(float target)
	{
		Color col = color;
		col.a = target;
		color = col;
		
		foreach(UIObject c in children)
		{
			if (c is UISprite && ((UISprite)c).hidden)
			{
				continue;
			}
			
			if (c is UITextInstance && ((UITextInstance)c).colors.Length > 1)
			{
				Color[] cols = ((UITextInstance)c).colors;
				for (int i = 0; i < cols.Length; i++)
				{
					cols[i].a = target;
				}
				
				((UITextInstance)c).setColorPerLetter( cols );
			}
			else
			{	
				Color childColor = c.color;
				childColor.a = target;
				c.color = childColor;
			}
		}
	}
	
	/// <summary>
	/// Tweens the same children as AlphaTo, per letter sprite for multi-colour text, and returns
	/// the row's own animation.
	/// </summary>
	public UIAnimation tweenAlphaTo( float duration, float target, Func<float, float> ease )
	{
		foreach(UIObject c in children)
		{
			if (c is UISprite && ((UISprite)c).hidden)
			{
				continue;
			}
			
			if (c is UITextInstance && ((UITextInstance)c).colors.Length > 1)
			{
				UITextInstance uit = (UITextInstance)c;
				
				for(int i = 0; i < ((UITextInstance)c).colors.Length; i++)
				{ 
					uit.textSprites[i].alphaTo( duration , target, ease );
				}
			}
			else
			{
				c.alphaTo( duration , target, ease );
			}
		}
		
		return alphaTo(duration, target, ease);
	}
	
	/// <summary>
	/// Kills any running smash tween when this object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		Go.killAllTweensWithTarget ( ShopList.UpgradeSmash );
	}
}
