/*
 * One entry in the store list, drawn as a fading button with child text, icon and badge elements.
 * SetItem pulls the name, description, price and currency from D39StoreAssets and fills the
 * children, creating each on first use and reusing it afterwards. Every child is kept in children
 * so fading and Remove can reach it. A release of the tracked finger ends in OnBuy, which locks
 * the list and starts a SmartIAP purchase whose result comes back through InAppsManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIInAppItem: UIFadingButton
{
	/// <summary>
	/// -1 means no finger is tracked; the first touch to begin claims it, and a matching release
	/// clears it.
	/// </summary>
	protected int fingerId = -1;
	public UIText text;
	public UIText textThin;
	public string shopItem;
	public UITextInstance name;
	public UITextInstance price;
	public UITextInstance buyText;
	public UITextInstance description;
	public UIFadingButton buy;
	public UISprite icon;
	public UISprite pickMe;
	public UISprite bestDeal;
	public UISprite mostPopular;
	/// <summary>
	/// Every element this item adds, so AlphaTo, tweenAlphaTo and Remove can act on them together.
	/// </summary>
	protected List<UIObject> children;
	
	protected Vector3 touchStart;
	protected float touchDiff;
	
	public UIInAppItem(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe, float fadeTime) : base(manager, frame, depth, uvFrame, highlightedUVframe, fadeTime)
	{
		children = new List<UIObject>();
	}

	public static Color nameCol = new Color(225.0f/255.0f, 245.0f/255.0f, 156.0f/255.0f, 1.0f);
	
	public static Color priceGreenCol = new Color(164.0f/255.0f, 1.0f, 89.0f/255.0f, 1.0f);
	public static Color priceRedCol = new Color(222.0f/255.0f, 60.0f/255.0f, 45.0f/255.0f, 1.0f);
	public static Color priceNeutralCol = new Color(72.0f/255.0f, 108.0f/255.0f, 115.0f/255.0f, 1.0f);
	
	public static Color iconGreenCol = new Color(182.0f/255.0f, 241.0f/255.0f, 101.0f/255.0f, 1.0f);
	public static Color iconYellowCol = new Color(244.0f/255.0f, 211.0f/255.0f, 41.0f/255.0f, 1.0f);
	public static Color iconRedCol = new Color(238.0f/255.0f, 118.0f/255.0f, 109.0f/255.0f, 1.0f);
	public static Color iconLockedCol = new Color(53.0f/255.0f, 86.0f/255.0f, 82.0f/255.0f, 1.0f);
	
	public static UIInAppItem create(string filename, string highlightedFilename, int xPos, int yPos, float fadeTime)
	{
		return UIInAppItem.create(UI.firstToolkit, filename, highlightedFilename, xPos, yPos, fadeTime);
	}
	
	public static UIInAppItem create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, float fadeTime)
	{
		return UIInAppItem.create(manager, filename, highlightedFilename, xPos, yPos, 1, fadeTime);
	}
	
	public static UIInAppItem create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth, float fadeTime)
	{
		// The item takes its size from the normal image's frame; the highlighted image only
		// contributes UVs.
		UITextureInfo info = manager.textureInfoForFilename(filename);
		Rect frame = new Rect(xPos, yPos, info.frame.width, info.frame.height);
		UITextureInfo highlightedInfo = manager.textureInfoForFilename(highlightedFilename);
		return new UIInAppItem(manager, frame, depth, info.uvRect, highlightedInfo.uvRect, fadeTime);
	}
	
	/// <summary>
	/// Applies iconGreenCol by default and returns the colour as read back from the object.
	/// </summary>
	protected Color SetColor(UIObject obj)
	{
		return this.SetColor(obj, iconGreenCol);
	}
	
	protected Color SetColor(UIObject obj, Color col)
	{
		obj.color = col;
		return obj.color;
	}
	
	
	
		protected void SetName(string nam)
		{
			// The text instance is created once, broken at 30 characters, fully transparent and
			// anchored to the item; later calls only recolour it and replace the text.
			if(name == null)
			{
				nam = Func.BreakText(nam, 30);
				name = text.addTextInstance(nam, 0.0f, 0.0f, 0.4f*ScreenInfo.FontFactor, 35, nameCol, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
				name.setAlpha(0.0f);
				name.parentUIObject = this;
				name.positionFromTopLeft(0.25f, 0.3f);
				
				children.Add(name);
			}
			
			SetColor(name);
			name.text = nam;
		}
    
		protected void SetDescription(string descr)
		{
			// Created like the name, but wrapped at 36 characters, smaller and placed lower.
			if(description == null)
			{
				descr = Func.BreakText(descr, 36);
				description = text.addTextInstance(descr, 0.0f, 0.0f, 0.3f*ScreenInfo.FontFactor, 35, nameCol, UITextAlignMode.Left, UITextVerticalAlignMode.Middle);
				description.setAlpha(0.0f);
				description.parentUIObject = this;
				description.positionFromTopLeft(0.45f, 0.3f);
				
				children.Add(description);
			}
			
			SetColor(description);
			description.text = descr;
		}

		protected void SetPrice(double pric, string currency)
		{
			if(price == null)
			{
				price = textThin.addTextInstance(pric.ToString(), 0.0f, 0.0f, 0.6f*ScreenInfo.FontFactor, 35, priceGreenCol, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
				price.zIndex = 35;
				price.parentUIObject = this;
				price.positionFromCenter(0.33f, 0.39f);
				
				children.Add(price);
			}

			price.zIndex = 35;
			// If assigning the text throws, the currency is converted to ASCII and dropped when
			// the result contains '?', leaving just the number and a space.
			try
			{
				price.text = pric.ToString() + " " + currency;
			}
			catch(Exception e)
			{
				Debugger.Log("exc: " + e);
				string cur = Func.UnicodeToAscii(currency);
				if(cur.Contains("?"))
				{
					cur = string.Empty;
				}
				price.text = pric.ToString() + " " + cur;
			}
			// Each call resets the price to the neutral colour and hides it, so it shows again
			// only when the item is faded in.
			price.color = priceNeutralCol;
			price.setAlpha(0.0f);
			price.zIndex = 35;
		}
		
		protected void SetButtons()
		{
			// The buy button fills 47% of the item's width and 33% of its height at the bottom
			// right, and its BUY label is parented to the button rather than the item.
			if(buy == null)
			{
				buy = UIFadingButton.create(manager, "bttn_buy.png", "bttn_buy_2.png", 0, 0, 40, 0.25f);
				buy.setSize(width*0.47f, height*0.33f);
				buy.parentUIObject = this;
				buy.positionFromBottomRight(0.02f, 0.06f);
				buy.setAlpha(0.0f);
				children.Add(buy);

				buyText = textThin.addTextInstance("BUY", 0.0f, 0.0f, 0.55f*ScreenInfo.FontFactor, 30, Color.black, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
				buyText.parentUIObject = buy;
				buyText.positionFromCenter(0.04f, -0.24f);
				buyText.setAlpha(0.0f);

				children.Add(buyText);
			}
			
			buyText.text = "BUY";
		}
		
		protected void SetIcon(string itemid)
		{
			string icon_n = string.Empty;
			bool pickMeVisible = false;
			bool bestDealVisible = false;
			bool mostPopularVisible = false;
			// Ids without a case leave icon_n empty; the 50k pack gets both the pick-me and
			// most-popular badges, and the 125k pack gets best-deal.
			switch(itemid)
			{
			case "medals_10k" :
				icon_n = "icon_10k.png";
				break;
			case "medals_25k" :
				icon_n = "icon_25k.png";
				break;
			case "medals_50k" :
				icon_n = "icon_50k.png";
				pickMeVisible = true;
				mostPopularVisible = true;
				break;
			case "medals_80k" :
				icon_n = "icon_80k.png";
				break;
			case "medals_125k" :
				icon_n = "icon_125k.png";
				bestDealVisible = true;
				break;
			case "multiplier_3x" :
				icon_n = "icon_multiplier_3x.png";
				pickMeVisible = true;
				break;
			case "missions" :
				icon_n = "icon_missions.png";
				break;
			case "survival" :
				icon_n = "icon_survival.png";
				break;
			case "missions_survival" :
				icon_n = "icon_missions_survival.png";
				pickMeVisible = true;
				break;
			}
			
			float iconSize = height*0.886f;
			if(icon == null)
			{
				icon = new UISprite();
				manager.addSprite(icon);
				icon.zIndex = 30;
				icon.setSize(iconSize, iconSize);
				icon.parentUIObject = this;
				icon.positionFromTopLeft(0.01f, 0.0f);
				icon.setSpriteImage(icon_n);
				children.Add(icon);
			}
			
			icon.setSpriteImage(icon_n);

			// The pick-me badge is torn down on every call, tweens first, so it is rebuilt only
			// for items that want it.
			if(pickMe != null)
			{
				Go.killAllTweensWithTarget(pickMe);
				manager.removeElement(pickMe);
				children.Remove(pickMe);
				pickMe = null;
			}
			if(pickMeVisible && pickMe == null)
			{
				pickMe = new UISprite();
				manager.addSprite(pickMe);
				pickMe.zIndex = 25;
				pickMe.setSize(iconSize, iconSize);
				pickMe.parentUIObject = this;
				pickMe.positionFromTopLeft(0.01f, 0.0f);
				pickMe.setSpriteImage("icon_choose_me_" + TextManager.language + ".png");
				children.Add(pickMe);
			}
			
			// Best-deal and most-popular badges are created once and kept on later calls; their
			// image names carry the language code.
			if(bestDealVisible && bestDeal == null)
			{
				bestDeal = new UISprite();
				manager.addSprite(bestDeal);
				bestDeal.zIndex = 25;
				bestDeal.setSize(height*0.991f, height*0.443f);
				bestDeal.parentUIObject = this;
				bestDeal.positionFromTopRight(0.17f, -0.1f);
				bestDeal.setSpriteImage("best_deal_" + TextManager.language + ".png");
				children.Add(bestDeal);
			}
			
			if(mostPopularVisible && mostPopular == null)
			{
				mostPopular = new UISprite();
				manager.addSprite(mostPopular);
				mostPopular.zIndex = 25;
				mostPopular.setSize(height*0.991f, height*0.443f);
				mostPopular.parentUIObject = this;
				mostPopular.positionFromTopRight(0.19f, -0.1f);
				mostPopular.setSpriteImage("most_pop_" + TextManager.language + ".png");
				children.Add(mostPopular);
			}
			
			// Reasserts z 30 for the icon; the badges use 25.
			icon.zIndex = 30;
		}
		
		public void SetItem(string item)
		{
			shopItem = item;

			SetName(D39StoreAssets.GetName(item));
			SetDescription(D39StoreAssets.GetDescription(item));
			SetPrice(D39StoreAssets.GetPrice(item), D39StoreAssets.GetCurrency(item));
			SetIcon(item);
		}
	
		public override void onTouchBegan(Touch touch, Vector2 touchPos)
		{
			base.onTouchBegan(touch, touchPos);
			// touchStart records the mouse position rather than the touch position.
			touchStart = Input.mousePosition;
			if(fingerId == -1)
			{
				fingerId = touch.fingerId;
			}
		}
		
		public override void onTouchEnded(Touch touch, Vector2 pos, bool wasInside)
		{
			// Only the release of the claimed finger with phase Ended triggers a purchase and then
			// frees the claim.
			if(touch.fingerId == fingerId && touch.phase == TouchPhase.Ended)
			{
				OnBuy(this);
				fingerId = -1;
			}
		}
		
		public void OnBuy(UIObject sender)
		{
			// The shared lock stops a second purchase while one is pending;
			// InAppsManager.onMarketPurchaseCancelled releases it.
			if(InAppList.Locked)
			{
				return ;
			}
			
			// Fades the list overlay to full over 0.05 seconds before the store takes over.
			InAppList.Fade(0.05f, 1.0f, true);
			
			InAppList.Locked = true;
			
			Debug.Log("buyin " + this.shopItem);
			SmartIAP.Instance().Purchase(shopItem);
			SoundManager.PlayClickSound();
		}
		
		/// <summary>
		/// Coroutine that grants the item without the store: it dims the list to 0.7, waits 0.2
		/// seconds and calls InAppsManager.OnMarketPurchase as if the purchase had succeeded.
		/// </summary>
		public System.Collections.IEnumerator FakeBuy()
		{
			InAppList.Fade(0.2f, 0.7f, true);
			
			yield return new WaitForSeconds(0.2f);
			InAppsManager.OnMarketPurchase(this.shopItem);
			
			yield break;
		}
		
		public void AfterBuy()
		{
			InAppList.RefreshItems();
		}
		
		public void Remove()
		{
			// Needs SetItem to have run, since name, description and price are cleared without
			// null checks; text instances are cleared, and touchable and sprite children are
			// removed from the manager.
			manager.removeElement(highlightedSprite);
			
			name.clear();
			description.clear();
			price.clear();
			
			foreach(UIObject obj in children)
			{
				UITouchableSprite touchable = obj as UITouchableSprite;
				if(touchable != null)
				{
					manager.removeElement(touchable);
				}
				UISprite sprite = obj as UISprite;
				if(sprite != null)
				{
					manager.removeElement(sprite);
				}
			}
			
			manager.removeElement(this);
		}

		public void AlphaTo(float target)
		{
			Color col = color;
			col.a = target;
			color = col;
			foreach(UIObject obj in children)
			{
				// When showing, children with userData and the pick-me badge are skipped so they
				// keep their own alpha, while hiding with 0 covers them too; e.g. AlphaTo(1)
				// leaves pickMe unchanged, and AlphaTo(0) hides it.
				if((obj.userData != null || obj == pickMe) && target > 0.0f)
				{
					continue;
				}
				col = obj.color;
				col.a = target;
				obj.color = col;
			}
		}

		public UIAnimation tweenAlphaTo(float duration, float target, Func<float, float> ease)
		{
			// Skips those same children whatever the target, and returns the item's own animation
			// so callers can attach to its completion.
			foreach(UIObject obj in children)
			{
				if(obj.userData != null || obj == pickMe)
				{
					continue;
				}
				obj.alphaTo(duration, target, ease);
			}
			
			return this.alphaTo(duration, target, ease);
		}
}
