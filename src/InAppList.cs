/*
 * Builds the store screen in Start: a scrollable column of product rows, a bottom bar, a
 * full-screen dimmer and a sliding modal. Static methods reach the scene's one instance to reload
 * rows, fade the dimmer and show the modal; closing the modal unlocks input and may reload the
 * rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The store's list of products (UIInAppItem rows), its fade and its modal.
/// </summary>
public class InAppList : MonoBehaviour {
	public UIToolkit mainManager;
	public UIToolkit textManager;

	/// <summary>
	/// Cleared on Awake, after every row load and when the modal closes; this class never sets it
	/// true.
	/// </summary>
	public static bool Locked;
	/// <summary>
	/// When true, HideModal clears it and reloads the rows.
	/// </summary>
	public static bool ShouldLoadItemsAfterModal;

	protected UIScrollableVerticalLayoutEx scrollable;
	protected List<UIInAppItem> items = new List<UIInAppItem>();
	protected UIButton fade;
	protected UISprite bgBottom;
	protected UISprite modal;
	protected UITextInstance modalText, yesText, noText;
	protected UIFadingButton yesBtn, noBtn;

	private static InAppList instance;

	void Awake() {
		instance = this;
		// Static values outlive the scene, so each new store scene starts unlocked with no reload
		// pending.
		Locked = false;
		ShouldLoadItemsAfterModal = false;
	}

	void Start() {
		scrollable = new UIScrollableVerticalLayoutEx(1);
		scrollable.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
		scrollable.setSize(InAppsManager.BorderWidth * 0.906f, InAppsManager.BorderHeight * 0.8f);
		scrollable.positionFromCenter(0.02f, 0f);
		scrollable.zIndex = 40f;

		bgBottom = new UISprite();
		textManager.addSprite(bgBottom);
		bgBottom.setSpriteImage("bg_bottom.png");
		bgBottom.setSize(ScreenInfo.Width, 0.08f * ScreenInfo.Height);
		bgBottom.zIndex = 20f;
		bgBottom.positionFromBottomLeft(0f, 0f);

		// A black pixel stretched to the screen, fully transparent and hidden, is the dimmer that
		// Fade tweens.
		fade = UIButton.create(textManager, "black_pixel.png", "black_pixel.png", 0, 0, 10);
		fade.setSize(ScreenInfo.Width, ScreenInfo.Height);
		fade.position = new Vector3(0, 0, 10f);
		fade.color = new Color(0f, 0f, 0f, 0f);
		fade.hidden = true;

		CreateModal();
		LoadItems();
	}

	public static UISprite BgBottom { get { return instance.bgBottom; } }

	public static void LoadItemsStatic() {
		instance.LoadItems();
	}

	public static void RefreshItems() {
		instance.LoadItems();
	}

	public static void ClearItems() {
		instance._ClearItems();
	}

	/// <summary>One row for each medal pack and unlock.</summary>
	protected void LoadItems() {
		_ClearItems();
		List<string> skus = new List<string>(D39StoreAssets.GetCurrencyPacks());
		skus.AddRange(D39StoreAssets.GetNonConsumableItems());
		foreach (string sku in skus) {
			UIInAppItem item = UIInAppItem.create(mainManager, "item_bar_green.png", "item_bar_green_highlighted.png", 0, 0, 40, 0.2f);
			item.text = InAppsManager.UiText;
			item.textThin = InAppsManager.UiTextThin;
			// Each row gets an equal share with one share left spare: 4 products in a 400-high
			// list make rows 80 high.
			item.setSizes(scrollable.width, scrollable.height / (skus.Count + 1));
			item.SetItem(sku);
			item.AlphaTo(1f);
			scrollable.addChild(item);
			items.Add(item);
		}
		Locked = false;
	}

	protected void _ClearItems() {
		foreach (UIInAppItem item in items) {
			item.Remove();
		}
		items.Clear();
		// Each row is removed through its own Remove above, so the layout only drops its children
		// without touching the toolkit.
		scrollable.Clear(false);
	}

	public static void Fade(float duration, float toAlpha) {
		Fade(duration, toAlpha, false);
	}

	/// <summary>Fades the screen behind a modal; blockInput also stops the store's buttons.</summary>
	public static void Fade(float duration, float toAlpha, bool blockInput) {
		if (blockInput) {
			InAppsInputManager.Locked = true;
		}
		instance.fade.hidden = false;
		// toAlpha is scaled to at most 70% black: 1 dims to 0.7, 0 clears; when a fade ends at
		// alpha 0 the dimmer is hidden again.
		instance.fade.alphaTo(duration, toAlpha * 0.7f, Easing.Linear.easeIn).onComplete += delegate {
			instance.fade.hidden = instance.fade.color.a == 0f;
		};
	}

	/// <summary>A modal with one button when no is blank.</summary>
	public static void ShowModal(string text, object sender, string yes, string no) {
		instance._ShowModal(text, yes, no);
	}

	protected void _ShowModal(string text, string yes, string no) {
		Fade(0.3f, 1f, true);
		modalText.text = Func.BreakText(text, 28);
		yesText.text = yes;
		noText.text = no;
		// A blank no caption, such as the single space set in CreateModal, hides the no button and
		// its label; a later call with text shows them again.
		bool oneButton = string.IsNullOrEmpty(no.Trim());
		noBtn.hidden = oneButton;
		noText.hidden = oneButton;
		Vector3 pos = modal.position;
		// Slides in from x 1000 to 2.5% of the width, which centres the 95%-wide modal.
		pos.x = 0.025f * ScreenInfo.Width;
		modal.positionTo(0.35f, pos, Easing.Exponential.easeOut);
	}

	protected void HideModal() {
		Fade(0.1f, 0f);
		Vector3 pos = modal.position;
		pos.x = 1000;
		modal.positionTo(0.15f, pos, Easing.Exponential.easeIn);
		InAppsInputManager.Locked = false;
		Locked = false;
		if (ShouldLoadItemsAfterModal) {
			ShouldLoadItemsAfterModal = false;
			LoadItems();
		}
	}

	protected void CreateModal() {
		UIText text = InAppsManager.UiText;
		modal = new UISprite();
		textManager.addSprite(modal);
		modal.setSpriteImage("popup_bckgrnd.png");
		modal.setSize(0.95f * ScreenInfo.Width, 0.38f * ScreenInfo.Height);
		modal.zIndex = 8f;
		modal.positionCenter();
		// Parked off to the right at x 1000; with screen height 1000 and modal height 380, y is
		// -500 + 190 = -310.
		modal.position = new Vector3(1000, -ScreenInfo.Height / 2 + modal.height / 2, 8f);

		modalText = text.addTextInstance("", 0, 0, 0.62f * ScreenInfo.FontFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		modalText.parentUIObject = modal;
		modalText.positionFromCenter(-0.05f, 0f);

		// Until ShowModal sets captions the modal has one OK button, as the no caption is a single
		// space.
		yesText = ModalButton(text, "green_off.png", "green_on.png", "OK", out yesBtn);
		yesBtn.positionFromBottomLeft(0.08f, 0.07f);
		noText = ModalButton(text, "red_off.png", "red_on.png", " ", out noBtn);
		noBtn.positionFromBottomRight(0.08f, 0.07f);
	}

	/// <summary>A modal button with its label; either one closes the modal.</summary>
	protected UITextInstance ModalButton(UIText text, string file, string highlightedFile, string caption, out UIFadingButton button) {
		button = UIFadingButton.create(textManager, file, highlightedFile, 0, 0, 8, 0.25f);
		button.setSize(modal.width * 0.29f, modal.height * 0.29f);
		button.parentUIObject = modal;
		// Both buttons only close the modal; which one was pressed is not reported.
		button.onTouchUpInside += delegate(UIButton sender) { HideModal(); };
		UITextInstance label = text.addTextInstance(caption, 0, 0, 0.55f * ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.parentUIObject = button;
		label.positionCenter();
		return label;
	}
}
