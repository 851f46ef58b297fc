/*
 * Drives the pre-mission shop screen: it lays out scene objects for the current screen width,
 * fills the title, tip and intelligence texts, and chooses which slot, reward and social buttons
 * appear. Awake stores the single instance in a static field, and every static method routes
 * through it, so none of them may be called before Awake has run. Input through ShopInputManager
 * stays locked during a warmup period after Start and for half a second more, counted down in
 * Update. Opening a slot list fades out the tip and intel texts and switches the back button to
 * its "Back" animation, and hiding the list reverses this. Escape reads that animation name to
 * choose between closing the list and leaving to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Soomla.Profile;

public class ShopManager : MonoBehaviour
{
	/// <summary>
	/// Components are written as 0–255 byte values divided by 255 to get Unity's 0–1 range, and the
	/// colour is fully opaque.
	/// </summary>
	public static Color medalsColor = new Color( 254.0f / 255.0f, 244.0f / 255.0f, 133.0f / 255.0f, 1.0f );

	/// <summary>
	/// Assigned in Awake and never cleared here; all static members read it without a null check.
	/// </summary>
	private static ShopManager instance;

	public Transform list;
	public Transform background;
	public SpriteBase border;
	public TextMesh medals;
	public TextMesh tipCaption;
	public TextMesh tipText;
	public TextMesh intelCaption;
	public TextMesh intelText;
	public TextMesh extraMedalsText;

	public UITextInstance uiTipCaption;
	public UITextInstance uiTipText;
	public UITextInstance uiIntelCaption;
	public UITextInstance uiIntelText;

	public UIToolkit textManager;

	public SlotButton[] slots;
	public SlotButton inappsButton;
	public SlotButton facebookButton;
	public SlotButton twitterButton;
	public SlotButton extraMedalsButton;

	public GameObject backButton;
	public GameObject fightButton;

	public PackedSprite fightButtonHighlight;

	public PackedSprite medalCaption;

	/// <summary>
	/// True while a slot's item list is open; _ShowList and _HideList both test it so their fades
	/// run only once per open or close.
	/// </summary>
	protected bool listVisible = false;

	/// <summary>
	/// Both describe the slot whose list is open and are reset to NONE/null whenever the list
	/// closes or the shop exits.
	/// </summary>
	protected SlotTypeEnum currentSlotType = SlotTypeEnum.NONE;
	protected SlotButton currentButton   = null;

	/// <summary>
	/// Depth of the list captured in Start so the exit tween can move the list upward without
	/// changing its z.
	/// </summary>
	protected float listZ;

	protected UIText uiText;
	protected UIText uiTextThin;
	protected UITextInstance title;
	protected UITextInstance titleMission;

	/// <summary>
	/// Full screen width by 0.8083 of the height; for example, a 1280x720 screen gives 1280 by
	/// about 582.
	/// </summary>
	protected float borderWidth;
	protected float borderHeight;
	/// <summary>
	/// False when no tip is displayed, which keeps the hidden tip texts out of the show/hide fades.
	/// </summary>
	protected bool  showTip = true;

	/// <summary>
	/// Set while a shake chain runs so repeated calls don't stack shakes on the medal counter.
	/// </summary>
	protected bool  shakingMedals = false;

	/// <summary>
	/// Seconds of input lock left; Update keeps the lock on until this drops below zero.
	/// </summary>
	protected float blockInputTime = 0.5f;

	/// <summary>
	/// warmupTime is a realtime stamp taken at the end of Start, and warmupDuration is 3 s on
	/// mobile and 0.2 s elsewhere.
	/// </summary>
	protected float warmupTime;
	protected float warmupDuration;
	protected bool warmupDone = false;
	/// <summary>
	/// Set once the exit to the game is confirmed; from then on Escape and title changes are
	/// ignored.
	/// </summary>
	protected bool isExiting = false;

	public static float BorderWidth {
		get { return instance.borderWidth; }
	}
	
	public static float BorderHeight {
		get { return instance.borderHeight; }
	}
	
	public static UIText UiText {
		get { return instance.uiText; }
	}

	public static UIText UiTextThin {
		get { return instance.uiTextThin; }
	}

	public static bool ListVisible {
		get { return instance.listVisible; }
	}
	
	public static string MedalsText {
		get { return  instance.medals.text; }
		set { instance.medals.text = value; }
	}
	
	public static SlotEnum CurrentSlot {
		// Valid only while a list is open, because currentButton is null otherwise.
		get { return instance.currentButton.slotId; }
	}

	/// <summary>
	/// Registers the instance before any Start runs, loads item data and locks shop input at once.
	/// </summary>
	private void Awake() {
		instance = this;

		LoadingManager.KeepOnScreen();
		ItemInfo.Load();

		ShopInputManager.Locked = true;
	}

	private void Start() {
		float t = Time.realtimeSinceStartup;

		ScreenInfo.FixUIToolkitCamera(UI.UICamera);
	
		Application.targetFrameRate = 60;

		LoadingManager.KeepOnScreen();

		GameMusic.volumeTo(1.0f, 1.0f);

		ShopInputManager.Locked = true;
		blockInputTime = 0.5f;

		currentSlotType = SlotTypeEnum.NONE;

		// Stretches the background on x to the full screen width.
		Vector3 bgScale = background.localScale;
		bgScale.x = ScreenInfo.Width;
		background.localScale = bgScale;

		borderWidth  = ScreenInfo.Width;
		borderHeight = 0.8083f * ScreenInfo.Height; 
		if (border != null) {
			border.SetSize(borderWidth, borderHeight);
		}

		uiText = new UIText(textManager, "impacto", "impacto.png");
		uiTextThin = new UIText(textManager, "impacto_thin", "impacto_thin.png");

		title = uiText.addTextInstance(" ", 0, 0, 0.7f * ScreenInfo.FontFactor, 15, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Center);
		title.positionFromCenter(-0.46f, 0.00f);

		string str = "";
		if (PlayerInfo.IsSurvival) {
			str = TextManager.Get("Survival mode");
		}
		else {
			// The day index is zero-based, so CurrentLevelDay 0 shows as "Phase 1".
			str = PlayerInfo.CurrentLevelObj.Name() + ", " + TextManager.Get("Phase") + " " + (PlayerInfo.CurrentLevelDay + 1).ToString();
		}
		// The mission line starts fully transparent; _SetTitle fades it in only when the title
		// becomes "Resupply".
		titleMission = uiText.addTextInstance(str, 0, 0, 0.35f * ScreenInfo.FontFactor, 15, new Color(1.0f, 1.0f, 1.0f, 0.0f), UITextAlignMode.Center, UITextVerticalAlignMode.Center);
		titleMission.positionFromCenter(-0.42f, 0.00f);

		// Forces the shared neutral price colour to be opaque, because the medal counter uses it
		// here and again at the end of a shake.
		UIShopItem.priceNeutralCol.a = 1.0f;
		medals.renderer.material.color = UIShopItem.priceNeutralCol;
		medals.text = PlayerInfo.Score.ToString();

		listZ = list.position.z;

		// tady uprava pozic
		Button[] buttons = (Button[]) FindObjectsOfType(typeof(Button));
		// Scales each button's x position by WidthFactor; the back and fight buttons are also
		// pushed outward by half the width their sprite would gain at that factor.
		for (int i = 0; i < buttons.Length; i++) { 
			Button b = buttons[i];
			Vector3 position = b.gameObject.transform.position;
			position.x *= ScreenInfo.WidthFactor;
			b.gameObject.transform.position =  position;
			if (b.gameObject.name == "BackButton" || b.gameObject.name == "FightButton") {
				Vector3 buttonScale = b.transform.localScale;
				float spriteScale = buttonScale.x * ScreenInfo.WidthFactor;
				float widthTmp = b.GetComponent<PackedSprite>().width;
				// Example: sprite width 100, scale.x 1 and WidthFactor 1.2 give 120 - 100 = 20,
				// halved to 10, so a button moved to x = -360 ends at -370.
				float width = widthTmp * spriteScale - widthTmp;
				width /= 2.0f;

				position = b.gameObject.transform.position;
				if (position.x < 0.0f) {
					position.x -= width;
				}
				else {
					position.x += width;
				}
				b.gameObject.transform.position = position;
			}
		}

		// The fight highlight is a PackedSprite rather than a Button, so it gets the same outward
		// adjustment on its own.
		Vector3 positionHighlight = fightButtonHighlight.gameObject.transform.position;
		positionHighlight.x *= ScreenInfo.WidthFactor;
		fightButtonHighlight.gameObject.transform.position = positionHighlight;
		Vector3 buttonScaleHighlight = fightButtonHighlight.transform.localScale;
		float spriteScaleHighlight = buttonScaleHighlight.x * ScreenInfo.WidthFactor;
		float widthTmpHighlight = fightButtonHighlight.GetComponent<PackedSprite>().width;
		float widthHighlight = widthTmpHighlight * spriteScaleHighlight - widthTmpHighlight;
		widthHighlight /= 2.0f;
		positionHighlight = fightButtonHighlight.gameObject.transform.position;
		if (positionHighlight.x < 0.0f) {
			positionHighlight.x -= widthHighlight;
		}
		else {
			positionHighlight.x += widthHighlight;
		}
		fightButtonHighlight.gameObject.transform.position = positionHighlight;

		TextMesh[] textMeshes = new TextMesh[] {
			tipCaption, tipText, intelCaption, intelText, medals
		};

		// Scales both the x position and the x scale of each text by WidthFactor.
		for (int i = 0; i < textMeshes.Length; i++) { 
			TextMesh t2 = textMeshes[i];
			Vector3 position = t2.transform.position;
			position.x *= ScreenInfo.WidthFactor;
			t2.transform.position = position;
			position = t2.transform.localScale;
			position.x *= ScreenInfo.WidthFactor;
			t2.transform.localScale = position;
		}

		// na textu zalezi tady
		PackedSprite back = backButton.GetComponent<PackedSprite>();
		// Shows the "Menu" frame and pauses on it; Escape and the list fades rely on this
		// animation name.
		back.PlayAnim("Menu");
		back.PauseAnim();

		// Must run before the reward block, which reads tipCaption.renderer.enabled to decide
		// whether to shift the texts.
		SetTipAndIntel();

		bool extraMedalsShown = false;
		if (AdsManager.IsAvailable("rewardedVideoZone")) {
			// Free medals are offered on level 1 always, and on level 2 or later only if survival
			// or missions were bought; level 0 never gets them.
			if (PlayerInfo.CurrentLevel == 1 || (PlayerInfo.CurrentLevel >= 2 && (PlayerInfo.SurvivalPurchased || PlayerInfo.MissionsPurchased))) {
				string str2 = TextManager.Get("FREE MEDALS");
				extraMedalsText.text = str2;
				
				// Starts a blink 0.5 s from now and repeats it every 2.3 s; each blink takes about
				// 2 s.
				InvokeRepeating("BlinkExtraMedalsButtonStarter", 0.5f, 2.3f);
				
				// Moves tip up 20 units and intel up 50 units to make room for the reward;
				// AddExtraMedals subtracts the same amounts under the same check.
				if (tipCaption.renderer.enabled) {
					tipCaption.gameObject.transform.position = tipCaption.gameObject.transform.position + new Vector3(0.0f, 20.0f, 0.0f);
					tipText.gameObject.transform.position = tipText.gameObject.transform.position + new Vector3(0.0f, 20.0f, 0.0f);
					
					intelCaption.gameObject.transform.position = intelCaption.gameObject.transform.position + new Vector3(0.0f, 50.0f, 0.0f);
					intelText.gameObject.transform.position = intelText.gameObject.transform.position + new Vector3(0.0f, 50.0f, 0.0f);
				}
				extraMedalsShown = true;
			}
		}
		if (!extraMedalsShown) {
			extraMedalsButton.gameObject.SetActiveRecursively(false);
			extraMedalsText.gameObject.SetActiveRecursively(false);
		}

		// na texury tady zalezi
		RefreshSlotIcons();

		// Mobile devices get a longer warmup before the loading screen is hidden.
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			warmupDuration = 3.0f;
		}
		else {
			warmupDuration = 0.2f;
		}

		// The warmup clock starts here, after all setup work, so the time spent in Start is not
		// counted toward it.
		ShopInputManager.Locked = true;
		this.warmupTime = Time.realtimeSinceStartup;
		warmupDone = false;

		// blink a highlight button
		if (PlayerInfo.CurrentLevel == 0 && PlayerInfo.CurrentLevelDay == 0) { 
			// Only on the first day of level 0: the highlight starts invisible and pulses between
			// alpha 0 and 0.7 endlessly.
			SMUtils.setAlpha(this.fightButtonHighlight, 0.0f);
			Tween t2 = new Tween(fightButtonHighlight, 0.5f, new TweenConfig().setIterations(-1).setLoopType(LoopType.PingPong).spriteAlpha(0.7f));
			Go.addTween(t2);
		} else {
			this.fightButtonHighlight.Hide(true);
		}

		// Animation names match the language code, so these calls select the localized frames.
		this.inappsButton.GetComponent<PackedSprite>().DoAnim(TextManager.language);
		this.fightButton.GetComponent<PackedSprite>().DoAnim(TextManager.language);
		this.fightButtonHighlight.GetComponent<PackedSprite>().DoAnim(TextManager.language);

		// The medal caption sprite is enabled only for the "pl" language.
		this.medalCaption.enabled = TextManager.language == "pl";

		LoadingManager.KeepOnScreen();
	}

	/// <summary>
	/// Builds an endless wobble: a 4 s pause, then relative turns of 30, -60, 50, -40, 30, -20 and
	/// 10 degrees, which sum to 0. The last step sets an absolute 0 to remove any drift. It is
	/// started once from Update after warmup.
	/// </summary>
	public void CreateInappsAnim () {
		if(inappsButton == null)
			return;
		
		TweenChain iApAnimChain = new TweenChain();
		
		iApAnimChain.setIterations(-1);
		iApAnimChain.setLoopType(LoopType.RestartFromBeginning);
		iApAnimChain.appendDelay(4);
		
		iApAnimChain.append(new Tween(inappsButton.transform,0.2f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,30.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.3f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,-60.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.2f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,50.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.17f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,-40.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.13f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,30.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.1f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,-20.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.05f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,10.0f),true)));
		iApAnimChain.append(new Tween(inappsButton.transform,0.01f,new TweenConfig().rotation(new Vector3(0.0f,0.0f,0.0f),false)));
		iApAnimChain.play();
	}

	/// <summary>
	/// Colours the captions, then shows the tip only when the retry count reaches the day's
	/// tipMinRetries and the tip text is non-empty. With no day, every text stays enabled and no
	/// text is set.
	/// </summary>
	public void SetTipAndIntel() {

		tipCaption.renderer.material.color = UIShopItem.iconYellowCol;
		intelCaption.renderer.material.color = UIShopItem.iconGreenCol;

		Day day = PlayerInfo.CurrentLevelDayObj;
		if (day == null) {
			showTip = false;

			tipCaption.renderer.enabled = true;
			tipText.renderer.enabled = true;
			intelCaption.renderer.enabled = true;
			intelText.renderer.enabled = true;

			return;
		}

		string tipStr = null;
		// Below the retry threshold tipStr stays null, so the tip is treated as absent.
		if (PlayerInfo.GetRetries() >= day.tipMinRetries) {
			tipStr = day.Tip();
		}

		if (string.IsNullOrEmpty(tipStr)) {
			showTip = false;

			tipCaption.renderer.enabled = false;
			tipText.renderer.enabled = false;

			// With the tip hidden, intel takes over the tip's on-screen position.
			intelCaption.transform.position = tipCaption.transform.position;
			intelText.transform.position = tipText.transform.position;
		}
		else {
			tipText.text = Func.BreakText(tipStr, 36);
		}

		string intelStr = day.Intel();
		if (string.IsNullOrEmpty(intelStr)) {
			intelStr = TextManager.Get("No intelligence report available.");
		}
		// Tip and intel both wrap through Func.BreakText with 36 as the limit.
		intelText.text = Func.BreakText(intelStr, 36);

		tipCaption.text = TextManager.Get("TIP");
		intelCaption.text = TextManager.Get("INTELLIGENCE REPORT");
	}

	private void Update () 
	{
		if (!warmupDone) {
			// Runs once: when warmup ends it hides the loading screen, sets the title, starts the
			// wobble and may queue the rate prompt.
			if (Time.realtimeSinceStartup - warmupTime > warmupDuration) {
				warmupDone = true;

				LoadingManager.Hide();

				_SetTitle(TextManager.Get("Resupply"));

				CreateInappsAnim();

				if (PlayerInfo.ShouldRateApp) {
					StartCoroutine ( ShowRateApp() );
				}
			}
			// Reset every frame during warmup, so the 0.5 s countdown only starts after warmup
			// ends.
			blockInputTime = 0.5f;
		}

		// Re-asserts the lock each frame while counting down, and releases it on the frame the
		// timer goes negative.
		if (blockInputTime >= 0.0f) {
			blockInputTime -= Time.deltaTime;
			ShopInputManager.Locked = true;
			if (blockInputTime < 0.0f) {
				ShopInputManager.Locked = false;
			}
		}

		if (Input.GetKeyUp(KeyCode.M)) {
			PlayerInfo.Score += 500;
			MedalsText = PlayerInfo.Score.ToString();
		}
		if (Input.GetKeyUp(KeyCode.R)) {
			StartCoroutine ( ShowRateApp() );
		}
		if (Input.GetKeyUp(KeyCode.T)) {
			ShopList.SetDisableButton(false);
			ShopList.ShowModal("aaa", null, "A", "B", 28, 0.0f, 0.0f);
		}

		if (Input.GetKeyUp (KeyCode.Escape) && !isExiting) {
			// An open modal takes priority; Escape then only closes it.
			if (ShopList.IsShowingModal) {
				ShopList.HideModal ();
				return;
			}

			// The back button's paused animation tells list view ("Back") apart from the main shop
			// view.
			if (((AutoSpriteBase)backButton.GetComponent<PackedSprite>()).GetCurAnim().name == "Back") {
				HideList();
			} else {
				SetTitle(" ");
				LoadingManager.LoadScene("MainMenu");
			}
		}
	}

	/// <summary>
	/// Shows the two-button rating modal after 0.5 s and then sets ShopList.rateApp.
	/// </summary>
	public IEnumerator ShowRateApp() {
		yield return new WaitForSeconds(0.5f);
		ShopList.SetToTwoButtons();
		ShopList.SetDisableButton(false);
		ShopList.ShowModal(TextManager.Get("We need your feedback soldier! Rate this game and tell us what to improve!"), null, TextManager.Get("SURE"), TextManager.Get("LATER"), 28, 0.0f, 0.0f);
		ShopList.rateApp = true;
	}

	public static void ShowList(SlotButton button) {
		instance._ShowList(button);
	}

	/// <summary>
	/// Hides the button for the given provider, comparing by toInt, then awards 1000 medals, saves,
	/// updates the counter and records the provider.
	/// </summary>
	public static void SetIsPublishing(Soomla.Profile.Provider provider) {
		if (provider.toInt() == Soomla.Profile.Provider.FACEBOOK.toInt()) {
			ShopManager.instance.facebookButton.gameObject.SetActiveRecursively(false);
		}
		if (provider.toInt() == Soomla.Profile.Provider.TWITTER.toInt()) {
			ShopManager.instance.twitterButton.gameObject.SetActiveRecursively(false);
		}
		
		PlayerInfo.Score += 1000;
		PlayerInfo.Save();
		MedalsText = PlayerInfo.Score.ToString ();
		PlayerInfo.SetIsPublishing(provider);
	}

	/// <summary>
	/// Reward is min(300, (level + 1) * 50): level 0 gives 50, level 3 gives 200, and level 5 or
	/// higher is capped at 300. It hides the offer and undoes the text shift made in Start.
	/// </summary>
	public static void AddExtraMedals() {
		int n = Mathf.Min(300, (PlayerInfo.CurrentLevel + 1) * 50);
		PlayerInfo.Score += n;
		PlayerInfo.Save();
		MedalsText = PlayerInfo.Score.ToString ();

		ShopManager.instance.extraMedalsButton.gameObject.SetActiveRecursively(false);
		ShopManager.instance.extraMedalsText.gameObject.SetActiveRecursively(false);

		if (ShopManager.instance.tipCaption.renderer.enabled) {
			ShopManager.instance.tipCaption.gameObject.transform.position = ShopManager.instance.tipCaption.gameObject.transform.position + new Vector3(0.0f, -20.0f, 0.0f);
			ShopManager.instance.tipText.gameObject.transform.position = ShopManager.instance.tipText.gameObject.transform.position + new Vector3(0.0f, -20.0f, 0.0f);
			
			ShopManager.instance.intelCaption.gameObject.transform.position = ShopManager.instance.intelCaption.gameObject.transform.position + new Vector3(0.0f, -50.0f, 0.0f);
			ShopManager.instance.intelText.gameObject.transform.position = ShopManager.instance.intelText.gameObject.transform.position + new Vector3(0.0f, -50.0f, 0.0f);
		}
	}

	/// <summary>
	/// The title follows the tapped slot every time. Items are rebuilt only for a different button,
	/// and if the list is already open the method stops after switching its contents.
	/// </summary>
	private void _ShowList(SlotButton button) {
		Debugger.Log("showlist");
		
		_SetTitle(SlotInfo.Name(button.slotId));
		
		if (button != currentButton) {
			currentSlotType = button.slotType;
			currentButton   = button;
			ShopList.PrepareItems(button.slotId);
		}
		
		if (listVisible) {
			return;
		}
		
		listVisible = true;

		if (showTip) {
			tipCaption.alphaTo(0.2f, 0.0f);
			tipText.alphaTo(0.2f, 0.0f);
		}
		intelCaption.alphaTo(0.2f, 0.0f); 
		intelText.alphaTo(0.2f, 0.0f);

		PackedSprite back = backButton.GetComponent<PackedSprite>();
		// The back sprite fades out over 0.3 s, switches to "Back" while invisible, then fades
		// back in, so the frame change isn't seen.
		SMUtils.alphaTo(back, 0.3f, 0.0f).setOnCompleteHandler(delegate(AbstractTween tween) {
			back.PlayAnim("Back");
			back.PauseAnim();
			SMUtils.alphaTo(back, 0.3f, 1.0f);
			Debugger.Log("back.playanim");
		});
	}

	public static void HideList(bool changeTitle = true) {
		instance._HideList(changeTitle);
	}

	/// <summary>
	/// Does nothing if no list is open. It hides items and the upgrade animation, releases the
	/// clicked button and restores the tip and intel texts over 0.5 s.
	/// </summary>
	private void _HideList(bool changeTitle = true) {
		if (!listVisible) {
			return;
		}
		
		Debugger.Log("hidelist");
		
		ShopList.HideItems();
		ShopList.KillUpgradeAnim();
		
		listVisible = false;

		if (currentButton != null) {
			currentButton.Clicked(false);
		}
		currentSlotType = SlotTypeEnum.NONE;
		currentButton   = null;

		if (showTip) {
			tipCaption.alphaTo(0.5f, 1.0f);
			tipText.alphaTo(0.5f, 1.0f);
		}
		intelCaption.alphaTo(0.5f, 1.0f); 
		intelText.alphaTo(0.5f, 1.0f);

		PackedSprite back = backButton.GetComponent<PackedSprite>();
		SMUtils.alphaTo(back, 0.3f, 0.0f).setOnCompleteHandler(delegate(AbstractTween tween) {
			back.PlayAnim("Menu");
			back.PauseAnim();
			SMUtils.alphaTo(back, 0.3f, 1.0f);
		});

		// Callers pass false when they set their own title afterwards.
		if (changeTitle) {
	       _SetTitle(TextManager.Get("Resupply"));
		}
	}

	public static void ExitShop() {
		instance._ExitShop();
	}

	public void _ExitShop() {
		// Blocks leaving in two cases: survival not bought, or missions not bought from level 2 on
		// when LastAdPhase differs from the current day and no retries remain.
		if ((PlayerInfo.IsSurvival && !PlayerInfo.SurvivalPurchased) ||
			(!PlayerInfo.MissionsPurchased && PlayerInfo.CurrentLevel >= 2 && PlayerInfo.LastAdPhase != PlayerInfo.CurrentLevelDay && PlayerInfo.GetRetries () <= 0)) {
			string text = TextManager.Get("Our army needs funding. You can unlock the whole game for a few bucks or watch an AD to play.");
			int n = 34;
			float f = 0.55f * ScreenInfo.FontFactor;
			// With no ad available, the modal text grows by one line, so the body font drops from
			// 0.55 to 0.4 and n rises from 34 to 46.
			if (!AdsManager.IsAvailable("rewardedVideoZone")) {
				text = text + "\n\n" + TextManager.Get("No ADs available at the moment. Try again later or unlock the game in the shop.");
				f = 0.4f * ScreenInfo.FontFactor;
				n = 46;
				ShopList.SetDisableButton (false, true);
			} else {
				ShopList.SetDisableButton (false);
			}
			
			ShopList.ShowModal(text, "ShopOrAd", TextManager.Get("SHOP"), TextManager.Get("ADVERT"), n, 0.6f * ScreenInfo.FontFactor, f);
			return;
		}

		// Set only after the gate passes, so the funding modal leaves the shop usable.
		isExiting = true;

		ShopList.Fade(0.3f, 1.0f);

		// Slides the list up to y 1000.25 at its original depth. When the tween finishes, it
		// clears the items, generates a survival level if needed and loads the game scene.
		Go.to(
		      list, 0.3f, new TweenConfig().position(new Vector3(0.0f, 1000.25f, listZ))
		      .setEaseType(EaseType.ExpoIn)).setOnCompleteHandler(delegate(AbstractTween tween) {

			ShopList.ClearItems();
			
			if(PlayerInfo.IsSurvival) {
				SurvivalManager.GenerateNewLevel();		
			}

			// load new level game scene
			LoadingManager.LoadScene("Game");
		});

		title.alphaTo(0.2f, 0.0f, Easing.Linear.easeInOut);
		titleMission.alphaTo(0.2f, 0.0f, Easing.Linear.easeInOut);

		// Titles and list state are reset at once, without waiting for the slide to finish.
		title.text = " ";
		titleMission.text = " ";
		listVisible = false;
		currentSlotType = SlotTypeEnum.NONE;
		currentButton = null;

		// count updates
		PlayerInfo.UpdateRetries();

	}

	public static void ShakeMedals() {
		instance._ShakeMedals();
	}

	/// <summary>
	/// Turns the counter red, shakes it by 2.5% of screen width (32 units at 1280) left, right,
	/// left and back, then restores the neutral colour. The whole chain takes 0.7 s, and the flag
	/// clears when it ends.
	/// </summary>
	private void _ShakeMedals() {
		if (shakingMedals) {
			return;
		}
		shakingMedals = true;
		
		medals.colorTo(0.1f, Color.red);

		Vector3 basePos  = medals.transform.position;
		TweenChain chain = new TweenChain();
		
		chain.append(medals.positionTo(0.1f, new Vector3(basePos.x - 0.025f * ScreenInfo.Width, basePos.y, basePos.z)));
		chain.append(medals.positionTo(0.2f, new Vector3(basePos.x + 0.025f * ScreenInfo.Width, basePos.y, basePos.z)));
		chain.append(medals.positionTo(0.2f, new Vector3(basePos.x - 0.025f * ScreenInfo.Width, basePos.y, basePos.z)));
		chain.append(medals.positionTo(0.1f, basePos));
		chain.append(medals.colorTo(0.1f, UIShopItem.priceNeutralCol));
		
		chain.setOnCompleteHandler(delegate(AbstractTween tween) {	
			shakingMedals = false;
		});
		chain.play();
	}

	public static void SetTitle(string newTitle) {
		instance._SetTitle(newTitle);
	}
	/// <summary>
	/// The new text is swapped in only after the title has faded out over 0.2 s. The mission line
	/// fades out and returns only for the localized "Resupply" title.
	/// </summary>
	public void _SetTitle(string newTitle) {
		if (isExiting) {
			return;
		}
		
		title.alphaTo(0.2f, 0.0f, Easing.Linear.easeIn).onComplete += delegate {
            title.text = newTitle;
            title.alphaTo(0.2f, 1.0f, Easing.Linear.easeIn);
        };
		
		titleMission.alphaTo(0.2f, 0.0f, Easing.Linear.easeIn).onComplete += delegate {
			// hide this during iap's
			if(newTitle == TextManager.Get("Resupply")) {

				titleMission.alphaTo(0.2f, 1.0f, Easing.Linear.easeIn);
			}
		};
	}
	
	public static void RefreshSlotIcons() {
		instance._RefreshSlotIcons();
	}

	/// <summary>
	/// For each slot it unlocks the slot if it now qualifies or shows the locked icon, then picks
	/// the equipped item's icon or "none" if the slot is unlocked.
	/// </summary>
	private void _RefreshSlotIcons() {
		for (int i = 0; i < slots.Length; i++) {
			bool locked = false;
			if (!PlayerInfo.IsSlotUnlocked(slots[i].slotId)) {
				if (SlotInfo.ShouldBeUnlocked(slots[i].slotId)) {
					PlayerInfo.UnlockSlot(slots[i].slotId);
					slots[i].EnableNew(true);
				} else {
					slots[i].SetIcon("locked");
					locked = true;
				}
			}
			if (SlotInfo.UnlocksNow(slots[i].slotId) && PlayerInfo.GetRetries() <= 0) {
				slots[i].EnableNew(true);
			}

			ShopItem item = PlayerInfo.GetItem(slots[i].slotId);

			if (item != null) {
				slots[i].SetIcon(item.id);
			}
			else if (!locked) {
				slots[i].SetIcon("none");
			}

			List<ShopItem> items = new List<ShopItem>(ItemInfo.GetBySlot(slots[i].slotType));

			// Each item that unlocks sets the slot's new badge, on only if no retries remain and
			// the item isn't bought. A later item in the list overwrites an earlier one's setting.
			for (int j = 0; j < items.Count; j++) {
				ShopItem item2 = items[j];
				if (!item2.IsUnlocked(slots[i].slotId) && item2.ShouldBeUnlocked(slots[i].slotId)) {
					PlayerInfo.UnlockItem(item2.id, slots[i].slotId);
					if (PlayerInfo.GetRetries() <= 0 && !PlayerInfo.IsItemPurchased(item2.id, slots[i].slotId)) {
						slots[i].EnableNew(true);
					} else {
						slots[i].EnableNew(false);
					}
				}
				if (item2.UnlocksNow(slots[i].slotId)) {
					if (PlayerInfo.GetRetries() <= 0 && !PlayerInfo.IsItemPurchased(item2.id, slots[i].slotId)) {
						slots[i].EnableNew(true);
					} else {
						slots[i].EnableNew(false);
					}
				}
			}
			// A finished game or a repeated level always clears the badge, whatever the steps
			// above set.
			if (PlayerInfo.GameFinished || PlayerInfo.IsRepeatingLevel) {
				slots[i].EnableNew(false);
			}
		}
		
		if (SlotInfo.ShouldBeUnlocked(inappsButton.slotId)) {
			PlayerInfo.UnlockSlot(inappsButton.slotId);
		}
		bool unlocked = PlayerInfo.IsSlotUnlocked(inappsButton.slotId);
		// The in-app button stays active only once its slot is unlocked.
		inappsButton.gameObject.SetActiveRecursively(unlocked);

		if (PlayerInfo.IsPublishing(Provider.FACEBOOK)) {
			facebookButton.gameObject.SetActiveRecursively(false);
		}
		if (PlayerInfo.IsPublishing(Provider.TWITTER)) {
			twitterButton.gameObject.SetActiveRecursively(false);
		}
	}

	/// <summary>
	/// InvokeRepeating refers to this method by its name string, so renaming it stops the blink.
	/// </summary>
	private void BlinkExtraMedalsButtonStarter()
	{
		this.StartCoroutine(this.BlinkExtraMedalsBtn());
	}
	
	// Blink extra medals button
	private IEnumerator BlinkExtraMedalsBtn()
	{
		// Fades button and text to 0.2 over 1 s, waits 1 s, then fades both back to full over 1 s.
		SMUtils.alphaTo(extraMedalsButton.GetComponent<PackedSprite>(), 1f, 0.2f);
		extraMedalsText.alphaTo(1f, 0.2f, EaseType.Linear);
		
		yield return new WaitForSeconds(1f);
		
		extraMedalsText.alphaTo(1f, 1f, EaseType.Linear);
		SMUtils.alphaTo(extraMedalsButton.GetComponent<PackedSprite>(), 1f, 1f);
		yield break;
	}
	
	/// <summary>
	/// Kills tweens on the known targets, then all remaining tweens, so no handler started here
	/// keeps running after the shop object is destroyed.
	/// </summary>
	private void OnDestroy() {

		if (inappsButton != null) {
			Go.killAllTweensWithTarget(inappsButton.transform);
		}
		if (twitterButton != null) {
			Go.killAllTweensWithTarget(twitterButton.transform);
		}
		if (facebookButton != null) {
			Go.killAllTweensWithTarget(facebookButton.transform);
		}
		if (extraMedalsButton != null) {
			Go.killAllTweensWithTarget(extraMedalsButton.transform);
		}
		Go.killAllTweensWithTarget(ShopList.UpgradeSmash);
		Go.killAllTweensWithTarget(ShopList.UpgradeStar);
		Go.killAllTweens();


	}
}
