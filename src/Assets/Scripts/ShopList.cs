/*
 * Runs the shop's scrolling item list and one shared yes/no popup through a single scene instance,
 * and its static wrappers forward to the underscore methods. Preparing a slot fades out any
 * existing rows and clears them. A coroutine then builds one row per item of that slot type,
 * unlocking items that have reached their thresholds, and places the list after a short wait. The
 * popup slides in from off-screen right, dims the scene and locks shop input. Its buttons act on
 * the static flags and modalSender, and hiding it slides it back and restores the renderers and
 * input.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShopList : MonoBehaviour {

    public SpriteManager spriteManager;
    public MeshRenderer extraMedalsRenderer;
    public UIToolkit mainManager;
    public UIToolkit bunkerModManager;
    public UIToolkit textManager;
    public Transform parent;
    public UISprite modal;
    public UITextInstance modalText;
    public Transform upgradeStar;
    public Transform upgradeSmash;
    /// <summary>
    /// itemLocked, rateApp and openInapps are static flags that other code sets before ShowModal.
    /// The yes handler branches on them and then clears all three.
    /// </summary>
    public static bool itemLocked;
    public static bool rateApp;
    public static bool openInapps = false;
    private bool _movedContainer;

    protected UIScrollableVerticalLayoutEx scrollable;
    protected UIText text;
    protected UIText textThin;
    protected UIButton fade;
    /// <summary>
    /// The object passed to ShowModal. It is either a marker whose ToString selects an action, or a
    /// UIShopItem whose AfterBuy runs on yes.
    /// </summary>
    protected object modalSender;
    /// <summary>
    /// Set by the first button press and cleared only when the hide slide completes, so taps during
    /// the animation are ignored.
    /// </summary>
    protected bool modalLocked = false;

    protected UIFadingButton yesBtn;
    protected UIFadingButton noBtn;
    protected UITextInstance yesText;
    protected UITextInstance noText;
    /// <summary>
    /// Start position of the upgrade star, restored by ResetUpgradeStar.
    /// </summary>
    protected Vector3 upgradeStarPos;
    protected bool showingModal;

    // === INSTANCE VARIABLES  ===

    private static ShopList instance;

    // === TEMPORARY VARIABLES ===

    protected Vector3 tmpvec = Vector3.zero;

    // === UNITY METHODS ===

    void Awake() { instance = this; }

    void Start() {
        float dbgtime = Time.realtimeSinceStartup;
        // Text styles and border sizes come from ShopManager, so its static values must be ready
        // before this Start runs.
        text = ShopManager.UiText;
        textThin = ShopManager.UiTextThin;

        // The list is a single column sized to 90.6% by 88.5% of the shop border, and scrolling is
        // turned off.
        scrollable = new UIScrollableVerticalLayoutEx(1);
        scrollable.alignMode = UIAbstractContainer.UIContainerAlignMode.Center;
        scrollable.setSize(ShopManager.BorderWidth * 0.906f, ShopManager.BorderHeight * 0.885f);
        scrollable.positionFromCenter(0f, 0f);
        scrollable.zIndex = 40f;
        scrollable.allowScroll = false;

        CreateFade();
        CreateModalBox();

        // The popup starts in its one-button layout, with only the centred yes button visible.
        SetToOneButton();

        upgradeStarPos = upgradeStar.position;

        // For any language but "en", the main atlas texture is swapped for one named "shop_ui_"
        // plus the language code.
        if (TextManager.language != "en") {
            mainManager.material.mainTexture = Resources.Load<Texture2D>("shop_ui_" + TextManager.language);
        }
    }

    void Update() {
        // Spins the upgrade star around its forward axis by 6 times the frame time on every frame.
        upgradeStar.RotateAroundLocal(Vector3.forward, Time.deltaTime * 6f);
    }

    void UpdateScrollablePos() {    // Should be called after everything is set up in a scrollable
        // Places the list at the parent's position, moved right by 4.2% of the border width and
        // down by 23.2% of its height. This replaces both the centring done in Start and the
        // 1000-unit shift made while loading.
        tmpvec = scrollable.position;
        tmpvec.x = parent.position.x + ShopManager.BorderWidth * 0.042f;
        tmpvec.y = parent.position.y - ShopManager.BorderHeight * 0.232f;
        scrollable.position = tmpvec;
    }

    // Define prepare methods   
    // ---------------------------------
    public static void PrepareItems(SlotEnum slot) {
        // Relies on Awake having set instance, as do all the static members.
        instance._PrepareItems(slot);
    }

    protected void _PrepareItems( SlotEnum slot) {
        SlotTypeEnum slotType = SlotInfo.Get(slot).type;      
        // With an empty list it loads at once. Otherwise it fades every row to 0 over 0.3 s and
        // reloads only when the last row's fade completes, so the old rows are removed before the
        // new ones are added.
        if (scrollable.Children.Count == 0) {
            Vector3 pos = scrollable.position;
            // Moves the list 1000 units left so the rows are built off-screen; UpdateScrollablePos
            // later puts it in place.
            pos.x -= 1000;
            scrollable.position = pos;

            StartCoroutine(LoadItems(slot, slotType));
        } else {
            float fadeTime = 0.3f;
            for (int i = 0; i < scrollable.Children.Count; ++i) {
                UIShopItem item = (UIShopItem)scrollable.Children[i];
                if (i != scrollable.Children.Count - 1) {
                    item.tweenAlphaTo(fadeTime, 0, Easing.Linear.easeIn);
                } else {
                    // All rows share the same 0.3 s tween, so only the last one carries the
                    // callback that clears and reloads.
                    item.tweenAlphaTo(fadeTime, 0, Easing.Linear.easeIn).onComplete = delegate() { 
                        Vector3 pos = scrollable.position;
                        pos.x -= 1000;
                        scrollable.position = pos;
                        _ClearItems();
                        StartCoroutine(LoadItems(slot, slotType));
                    };
                }
            }
        }
    }

    /// <summary>
    /// Builds one row per item of the slot type, in ItemInfo order. An item not yet unlocked for
    /// this slot but past its thresholds is unlocked in PlayerInfo before its row is made, so
    /// CreateButton, which checks ShopManager.CurrentSlot, can show the green bar.
    /// </summary>
    public IEnumerator LoadItems( SlotEnum slot, SlotTypeEnum slotType) {
        float fadeTime = 0.3f;

        foreach(ShopItem item in ItemInfo.GetBySlot(slotType)) {
            if (!item.IsUnlocked(slot) && item.ShouldBeUnlocked(slot)) {
                PlayerInfo.UnlockItem(item.id, slot);
            }
            UIShopItem touchable = CreateButton(item);
            scrollable.addChild(touchable);
            // The equipped state is looked up by the specific slot, not by the slot type.
            touchable.SetEquipped(PlayerInfo.IsItemEquipped(item.id, slot));
            // Each row starts transparent and fades to full alpha over 0.3 s.
            touchable.setAlpha(0f);
            touchable.tweenAlphaTo(fadeTime, 1f, Easing.Linear.easeIn);
        }
        scrollable.scrollTo(10);    // hack to check for touch in first item
        yield return new WaitForSeconds(0.05f); // wait couple frames before position correction

        // Runs after the wait, moving the list from its off-screen offset to its final place.
        UpdateScrollablePos();
    }
    // ---------------------------------

    // Define hide methods  
    // ---------------------------------
    public static void HideItems() {
        instance._HideItems();
    }

    public void _HideItems() {
        float fadeTime = 0.3f;
        // The last row's fade clears all the rows; with no rows, nothing happens.
        for (int i = 0; i < scrollable.Children.Count; ++i) {
            UIShopItem item = (UIShopItem)scrollable.Children[i];
            if (i != scrollable.Children.Count - 1) {
                item.tweenAlphaTo(fadeTime, 0, Easing.Linear.easeIn);
            } else {
                item.tweenAlphaTo(fadeTime, 0, Easing.Linear.easeIn).onComplete = delegate() { _ClearItems(); };
            }
        }
    }
    // ---------------------------------

    private UIShopItem CreateButton(ShopItem item) {
        UIShopItem button = null;
        // Picks the atlas and the bar art. Bunker mod rows use bunkerModManager and all others use
        // mainManager. Unlocked items get green normal and highlighted frames, and locked items
        // get one locked frame, whose name carries the language code only for bunker mod.
        if (PlayerInfo.IsItemUnlocked(item.id, ShopManager.CurrentSlot)) {
            if (ShopManager.CurrentSlot == SlotEnum.BUNKER_MOD) {
                button = UIShopItem.create(bunkerModManager, "item_bar_green.png", "item_bar_green_highlighted.png", 0, 0, 40, 0.2f);
            } else {
                button = UIShopItem.create(mainManager, "item_bar_green.png", "item_bar_green_highlighted.png", 0, 0, 40, 0.2f);
            }
        } else {
            if (ShopManager.CurrentSlot == SlotEnum.BUNKER_MOD) {
                button = UIShopItem.create(bunkerModManager, "item_bar_locked_" + TextManager.language + ".png", "item_bar_locked_" + TextManager.language + ".png", 0, 0, 40, 0.2f);
            } else {
                button = UIShopItem.create(mainManager, "item_bar_locked.png", "item_bar_locked.png", 0, 0, 40, 0.2f);
            }
        }

        button.AlphaTo(0);
        button.text = text;
        button.textThin = textThin;
        // Each row is 32.5% of the list height, so three rows take 97.5% of the visible area.
        button.setSizes(scrollable.width, scrollable.height * 0.325f);
        button.SetSlot(ShopManager.CurrentSlot);
        button.SetItem(item);

        return button;
    }

    protected void CreateModalBox() {
        // Built once in Start at 95% of the screen width and 38% of its height. Its y is -Height/2
        // plus half its own height, which puts its bottom edge at the screen's bottom.
        modal = new UISprite();
        textManager.addSprite(modal);
        modal.setSpriteImage("popup_bckgrnd.png");
        modal.setSize(0.95f * ScreenInfo.Width, 0.38f * ScreenInfo.Height);
        modal.zIndex = 8f;
        modal.positionCenter();
        modal.position = new Vector3(0.025f * ScreenInfo.Width, -ScreenInfo.Height / 2 + modal.height / 2, 8f);

        // Placeholder text; _ShowModal replaces it each time the popup opens.
        modalText = text.addTextInstance("Do you really?", 0, 0, 0.62f * ScreenInfo.FontFactor, 2, UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        modalText.parentUIObject = modal;
        modalText.positionFromCenter(-0.05f, 0f);

        yesBtn = UIFadingButton.create(textManager, "green_off.png", "green_on.png", 0, 0, 8, 0.25f);
        yesBtn.setSize(modal.width * 0.29f, modal.height * 0.29f);
        yesBtn.parentUIObject = modal;
        yesBtn.positionFromBottomLeft(0.08f, 0.07f);
        yesBtn.onTouchUpInside += delegate(UIButton sender) {
            // A yes press is ignored until the previous hide slide completes.
            if (modalLocked) return;
            modalLocked = true;
            // rateApp takes precedence over any sender: the list is cleared and the title blanked
            // before the rating call.
            if (rateApp) {
                ClearItems();
                ShopManager.SetTitle(" ");
                HideModal();
                PlayerInfo.RateApp();
            } else if (modalSender != null) {
                // openInapps takes precedence over the sender type and leaves for the InApps
                // scene; itemLocked only closes the popup.
                if (openInapps) {
                    ClearItems();
                    ShopManager.SetTitle(" ");
                    HideModal();
                    LoadingManager.LoadScene("InApps");
                } else if (itemLocked) {
                    _HideModal();
                } else if (modalSender.ToString() == "ShopOrAd") {
                    _HideModal();
                    ShopManager.SetTitle(" ");
                    LoadingManager.LoadScene("InApps");
                } else if (modalSender.ToString() == "ExtraMedals") {
                    _HideModal();
                } else if (modalSender.ToString() == "ExtraMedalsFb") {
                    FacebookFeed.PostOnWallExtraMedals();
                    _HideModal();
                } else if (modalSender.ToString() == "ExtraMedalsTw") {
                    TwitterFeed.PostOnWallExtraMedals();
                    _HideModal();
                } else {
                    ((UIShopItem)modalSender).AfterBuy();
                }
            }
            // All three static flags are cleared after any yes press, even with a null sender.
            openInapps = false;
            itemLocked = false;
            rateApp = false;
            SoundManager.PlayClickSound();
        };
        // The button captions are created here, and their text and scale are set again on each
        // ShowModal.
        yesText = text.addTextInstance(TextManager.Get("YES"), 0, 0, 0.55f * ScreenInfo.FontFactor, 5, UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        yesText.parentUIObject = yesBtn;
        yesText.positionCenter();

        noBtn = UIFadingButton.create(textManager, "red_off.png", "red_on.png", 0, 0, 8, 0.25f);
        noBtn.setSize(modal.width * 0.29f, modal.height * 0.29f);
        noBtn.parentUIObject = modal;
        noBtn.positionFromBottomRight(0.08f, 0.07f);
        noBtn.onTouchUpInside += delegate(UIButton sender) {
            if (modalLocked) return;
            modalLocked = true;
            // The sender is saved before _HideModal sets modalSender to null, so the ad check can
            // still see it.
            object itemToRemove = modalSender; _HideModal();
            openInapps = false;
            // Declining a rating prompt clears the list and sets the title to "Resupply".
            if (rateApp) {
                ClearItems();
                ShopManager.SetTitle("Resupply");
                HideModal();
                PlayerInfo.DontRateApp();
            } else if (itemToRemove != null && itemToRemove.ToString() == "ShopOrAd" && AdsManager.IsAvailable("rewardedVideoZone")) {
                ShopManager.SetTitle(" ");
                AdsManager.NextAction = "Game";
                AdsManager.ShowAd(false, "rewardedVideoZone");
                // Records the current level day as the last ad phase, updates the retries and
                // saves the player data.
                PlayerInfo.LastAdPhase = PlayerInfo.CurrentLevelDay;
                PlayerInfo.UpdateRetries();
                PlayerInfo.Save();
            }
            // Unlike the yes handler, this one resets only rateApp and openInapps; itemLocked
            // keeps its value.
            rateApp = false;
            SoundManager.PlayClickSound();
        };
        noText = text.addTextInstance(TextManager.Get("NO"), 0, 0, 0.55f * ScreenInfo.FontFactor, 5, UnityEngine.Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
        noText.parentUIObject = noBtn;
        noText.positionCenter();

        // Parks the popup one screen width to the right; _ShowModal slides it left by that amount
        // and _HideModal moves it back.
        Vector3 pos = modal.position;
        pos.x += ScreenInfo.Width;
        modal.position = pos;
    }

    protected void CreateFade() {
        // A full-screen black sprite that starts fully transparent and hidden; _Fade animates its
        // alpha.
        fade = UIButton.create(textManager, "black_pixel.png", "black_pixel.png", 0, 0, 10);
        fade.setSize(ScreenInfo.Width, ScreenInfo.Height);
        fade.positionCenter();
        fade.position = new Vector3(0, 0, 10f);
        fade.color = new Color(0f, 0f, 0f, 0f);
        fade.hidden = true;
        fade.zIndex = 10f;
    }

    /// <summary>
    /// yes and no default to the YES and NO text keys, which are translated; any other string is
    /// shown as given. A scale of 0 means the default, 0.8 times the font factor for the buttons
    /// and 0.62 for the message.
    /// </summary>
    public static void ShowModal(string text, object item, string yes = "YES", string no = "NO", int lineLength = 28, float btnTextScale = 0, float modalTextScale = 0) {
        instance._ShowModal(text, item, yes, no, lineLength, btnTextScale, modalTextScale);
    }

    public static void SetDisableButton(bool yesDisabled, bool noDisabled = false) {
        instance._SetDisableButton(yesDisabled, noDisabled);
    }

    public void _SetDisableButton(bool yesDisabled, bool noDisabled) {
        // Disabling no also dims it to alpha 0.4 with grey text, while yes only gets the disabled
        // flag.
        yesBtn.disabled = yesDisabled;
        if (noDisabled) {
            noBtn.disabled = true; Color col = noBtn.color; col.a = 0.4f; noBtn.color = col;
            noText.color = new Color(0.545f, 0.537f, 0.537f, 0.8f);
        } else {
            noBtn.disabled = false; Color col = noBtn.color; col.a = 1f; noBtn.color = col;
            noText.color = Color.white;
        }
    }

    public void _ShowModal(string text, object item, string yes, string no, int lineLength = 28, float btnTextScale = 0, float modalTextScale = 0) {
        if (modalTextScale == 0) { modalTextScale = 0.62f * ScreenInfo.FontFactor; }
        modalText.textScale = modalTextScale;
        if (btnTextScale == 0) { btnTextScale = 0.8f * ScreenInfo.FontFactor; }
        yesText.textScale = btnTextScale;
        noText.textScale = btnTextScale;

        // Hides the rows and three renderers so only the popup and the dimmed backdrop show; the
        // backdrop fades to 0.7 over 0.3 s.
        _SetAlpha(0f);
        bunkerModManager.renderer.enabled = false;
        spriteManager.renderer.enabled = false;
        extraMedalsRenderer.enabled = false;
        _Fade(0.3f, 0.7f);
        // The message is wrapped by Func.BreakText at lineLength, which defaults to 28.
        modalText.text = Func.BreakText(text, lineLength);
        Vector3 scale = modalText.localScale;
        // The text's x scale follows the screen width factor.
        scale.x = ScreenInfo.WidthFactor;
        modalText.localScale = scale;
        yesText.text = yes == "YES" ? TextManager.Get(yes) : yes;
        noText.text = no == "NO" ? TextManager.Get(no) : no;
        // A null, empty or whitespace-only no caption hides the no button and centres yes; any
        // other caption shows both buttons.
        if (string.IsNullOrEmpty(no == null ? no : no.Trim())) {
            _SetToOneButton();
        } else {
            _SetToTwoButtons();
        }

        Vector3 pos = modal.position;
        // Slides from the parked spot one screen width to the left over 0.35 s.
        pos.x -= ScreenInfo.Width;
        modalSender = item;
        modal.positionTo(0.35f, pos, Easing.Exponential.easeOut);

        // Shop clicks stay blocked until _HideModal unlocks them.
        ShopInputManager.Locked = true;
        showingModal = true;
    }

    public static void HideModal() {
        instance._HideModal();
    }

    public void _HideModal() {
        // Fades the backdrop out over 0.1 s and slides the popup back to the right over 0.15 s.
        // The renderers, row alpha and modalLocked are restored only when the slide completes,
        // while input unlocks at once.
        _Fade(0.1f, 0);
        Vector3 pos = modal.position;
        pos.x += ScreenInfo.Width;
        modalSender = null;
        modal.positionTo(0.15f, pos, Easing.Exponential.easeIn).onComplete = delegate() { 
            bunkerModManager.renderer.enabled = true;
            spriteManager.renderer.enabled = true;
            extraMedalsRenderer.enabled = true;
            _SetAlpha(1f);
            modalLocked = false;
        };
        // Equipped marks are refreshed, since a yes press may have changed what is equipped.
        _RefreshEquipped();
        ShopInputManager.Locked = false;
        ShopButtonChecker.InputLocked = false;
        showingModal = false;
        // A "FightButton" object with a LoadSceneButton must exist in the scene for this line to
        // succeed.
        GameObject.Find("FightButton").GetComponent<LoadSceneButton>().locked = false;
    }

    public static void Fade(float duration, float toAlpha) {
        instance._Fade(duration, toAlpha);
    }

    public void _Fade(float duration, float toAlpha) {
        // A fade to a non-zero alpha unhides the sprite first. When the fade completes, the sprite
        // hides again only if its alpha reached 0, so a fade to 0.7 stays visible.
        if (toAlpha != 0) { fade.hidden = false; }
        fade.alphaTo(duration, toAlpha, Easing.Linear.easeIn).onComplete += delegate { fade.hidden = fade.color.a == 0f; };
    }

    public static UIToolkit BunkerModManager { get { return instance.bunkerModManager; } }

    public void _RefreshEquipped() {
        for (int i = 0; i < scrollable.Children.Count; ++i) {
            // Children are cast with as, so any child that isn't a UIShopItem is skipped.
            UIShopItem button = scrollable.Children[i] as UIShopItem;
            if (button != null) {
                button.SetEquipped(PlayerInfo.IsItemEquipped(button.shopItem.id, button.slot));
            }
        }
    }

    public static void RefreshItems() {
        instance._RefreshItems();
    }

    public void _RefreshItems() {
        for (int i = 0; i < scrollable.Children.Count; ++i) {
            UIShopItem button = scrollable.Children[i] as UIShopItem;
            if (button != null) {
                // Applies each row's own item again to redraw it, makes the row opaque, then
                // ShopManager refreshes the slot icons.
                button.SetItem(button.shopItem);
                button.AlphaTo(1);
            }
        }

        ShopManager.RefreshSlotIcons();
    }

    public static void SetAlpha(float a) {
        instance._SetAlpha(a);
    }

    public void _SetAlpha(float a) {
        for (int i = 0; i < scrollable.Children.Count; ++i) {
            UIShopItem button = scrollable.Children[i] as UIShopItem;
            if (button != null) {
                button.AlphaTo(a);
            }
        }
    }

    public static void ClearItems() {
        instance._ClearItems();
    }

    protected void _ClearItems() {
        for (int i = 0; i < scrollable.Children.Count; ++i) {
            UIShopItem button = scrollable.Children[i] as UIShopItem;
            if (button != null) {
                // Each row removes its own content before the container drops all its children.
                button.Remove();
            }
        }
        scrollable.Clear(true);
    }

    public static void SetToTwoButtons() {
        instance._SetToTwoButtons();
    }

    public void _SetToTwoButtons() {
        yesBtn.hidden = false;
        // The two-button layout puts yes at the bottom left and no at the bottom right, with the
        // same 0.08 and 0.07 insets.
        yesBtn.positionFromBottomLeft(0.08f, 0.07f);
        noBtn.hidden = false;
        noBtn.positionFromBottomRight(0.08f, 0.07f);
    }

    public static void SetToOneButton() {
        instance._SetToOneButton();
    }

    public void _SetToOneButton() {
        yesBtn.hidden = false;
        // The one-button layout moves yes to a centred spot, offset by 0.28, and hides no.
        yesBtn.positionFromCenter(0.28f, 0f);
        noBtn.hidden = true;
    }

    public static Transform UpgradeStar { get { return instance.upgradeStar; } }

    public static Transform UpgradeSmash { get { return instance.upgradeSmash; } }

    public static bool IsShowingModal { get { return instance.showingModal; } }

    public static void ResetUpgradeStar() {
        // Puts the star back at its Start position and the smash sprite back to opaque white at
        // unit scale.
        instance.upgradeStar.position = instance.upgradeStarPos;
        instance.upgradeSmash.renderer.material.color = new Color(1, 1, 1, 1);
        instance.upgradeSmash.localScale = new Vector3(1, 1, 1);
    }

    public static void KillUpgradeAnim() {
        // Resets the transforms first, then stops all tweens on both of them and deactivates the
        // star with its children, so it stays hidden until something activates it again.
        ResetUpgradeStar();
        Go.killAllTweensWithTarget(ShopList.UpgradeStar);
        Go.killAllTweensWithTarget(ShopList.UpgradeSmash);
        ShopList.UpgradeStar.gameObject.SetActiveRecursively(false);
    }
}
