/*
 * Runs the game state of a state machine: StateManager calls Enter, then Execute each frame, then
 * Exit. Enter either builds the level from scratch (player data, level, bunker, background, intro
 * animation) or, when `paused` is set, only resumes the spawner and bunker. While `isAnim` is
 * true, Execute only drives the guns animation and the one-shot tap callback, so gameplay input
 * and spawning are held. Units report through static methods that reach the instance stored by the
 * latest Awake, and the end-of-day and end-of-level tween chains save progress and load the next
 * scene from their completion handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour, FSMState<StateManager> {

#region VARIABLES

	/// <summary>
	/// Awake joins the three version parts with dots into versionNo, so 1, 0 and 0 give "1.0.0".
	/// </summary>
	public static float MINOR_VERSION = 0; // subver
	public static float BUILD_NO = 0;
	public static float MAJOR_VERSION = 1;

	public TextMesh statusText;
	public TextMesh animText;
	public TextMesh animText2;
	public TextMesh continueText;
	public TextMesh survivalScoreText;
	public GameObject facebookContainer;
	public GameObject background;
	public Camera cam;
	public CrosshairSetter crosshairSetter;
	public UnitSpawner unitSpawner;
	public UnitFactory unitFactory;
	public ButtonChecker buttonChecker;
	public UIToolkit textToolkit;
	public GameObject gunPrefab;
	public Transform unitParent;
	public Transform endDayStars;
	
	public ParticleSystem introExplosion;
	public ParticleSystem confetti;
	
	public PackedSprite progress;
	public GameObject nextLevelPhoto;
	
	/// <summary>
	/// One-shot callback: Execute runs it on the next mouse press and then clears it.
	/// UnlockLevelAnim arms it with ToLevelSelect.
	/// </summary>
	private GameManager.ActionAfterTap actionAfterTap = null;
	
	/// <summary>
	/// Latest frame rate from the FPS coroutine, sampled every fpsFrequency seconds of real time.
	/// </summary>
	private int fps = 0;
	private float fpsFrequency = 0.5f;
	
	private int unitCount;
	private int killCount;
	
	/// <summary>
	/// Guns animation state. gunsAnimShootTime counts down the total shooting time, and
	/// lastGunsAnimShot counts down to the next shot. With a duration of 2, that gives a shot every
	/// 2/12 ≈ 0.167 s, about 12 shots.
	/// </summary>
	private Gun[] guns;
	private bool gunsAnim = false;
	private bool gunsAnimInitialized = false;
	private bool gunsAnimShoot = false;
	private float gunsAnimShootDuration = 2;
	private float gunsAnimShootTime = 2;
	private float lastGunsAnimShot = 0;
	
	/// <summary>
	/// Records whether the last mouse press hit a UI button. It is set on press and read on
	/// release, so a tap on a button never places the crosshair.
	/// </summary>
	private bool inputResult = false;
	
	/// <summary>
	/// True while a scripted intro, end or unlock animation runs. It stops Execute after the guns
	/// step, blocks the pause on focus loss, and keeps EndOfLevelAnim from starting twice.
	/// </summary>
	private bool isAnim = false;

    public static string PRODUCT_NAME = "Defense 39";
    public static string PRODUCT_ID = "com.valbevo.defense39";
    public static string APPLE_ID = "YOUR_APPLE_APP_ID";
    private static string versionNo;

	private UIText text;
	
	/// <summary>
	/// Public flag exposed through AllowPause. Each animation clears it at its start, and only
	/// IntroAnim's completion sets it back to true.
	/// </summary>
	private bool allowPause = true;
	
	/// <summary>
	/// Set by Exit, so the next Enter resumes the paused game instead of rebuilding the level.
	/// </summary>
	private bool paused = false;
	
	
	/// <summary>
	/// Instance used by every static member. It is the one from the most recent Awake.
	/// </summary>
	private static GameManager _instance;
	
#endregion
	
#region AWAKE
	
	/// <summary>
	/// Stores the instance before anything else, so static calls from other scripts made after this
	/// point reach this component.
	/// </summary>
	void Awake() {
		
		_instance = this;
		LoadingManager.Reset();
        versionNo = MAJOR_VERSION.ToString() + "." + MINOR_VERSION.ToString() + "." + BUILD_NO.ToString();

    }

#endregion
	
#region FSM METHODS

	/// <summary>
	/// State id that Execute and OnApplicationPause compare against StateManager.CurrentState.
	/// </summary>
	public int Type() { return StateManager.GAME; }
	
	public void Enter(StateManager manager) {
        // A false flag means a fresh entry: full level setup and the intro. A true flag means a
        // return from PauseState: resume only.
        if (!paused) {
			
			LoadingManager.Reset();
			
			Application.targetFrameRate = 60;
			
			statusText.renderer.material.color = Color.red;
			// Alpha 0 keeps the continue prompt invisible until UnlockLevelAnim fades it in.
			continueText.renderer.material.color = new Color(1, 1, 1, 0);

			// When ForceLoad reports true, player data is reinitialised and reloaded. This must
			// happen before SetLevel reads CurrentLevel.
			if(XmlNetLoader.ForceLoad())
			{

				PlayerInfo.Init();
				PlayerInfo.Load();
				
			}
			
			// SetLevel replaces this argument with PlayerInfo.CurrentLevel after its restore step.
			SetLevel(PlayerInfo.CurrentLevel);
			
			// A new spawner is built on every fresh entry. It replaces any assigned instance and
			// parents new units under unitParent.
			unitSpawner = new UnitSpawner(unitParent, true);
			
			ScreenInfo.FixUIToolkitCamera(UI.UICamera);
			
			// Created lazily here and in the UIText getter, so whichever runs first creates the
			// shared text object.
			if (text == null) {
				text = new UIText(textToolkit, "impacto", "impacto.png");
			}
			
			// Both helpers multiply the current scale and position in place, so each extra call
			// compounds the width stretch.
			FixSprites();
			FixTutorialObjects();
			
			IntroAnim();
			
			ScoreDisplay.SetScore(PlayerInfo.Score);
			
		}
		else {
			
			// Resume path: only the paused systems restart. The level, spawner and intro are left
			// as they were.
			unitSpawner.Unpause();
			Bunker.Unpause();

			DamageDisplay.ShowText();
			DamageDisplay.SyncTextToFading(false);
		}

		// Both particle systems are stopped on either path, so a resumed game shows no leftover
		// explosion or confetti.
		introExplosion.Stop();
		confetti.Stop();


		paused = false;
		
		GameMusic.volumeTo(1f, 0.3f);

		animText2.gameObject.SetActiveRecursively(false);
		
		facebookContainer.SetActive(false);
		
		if (!PlayerInfo.IsSurvival) {
			// Loads the photo for the level two ahead of the current one. For example, level 3
			// loads "Photos/Photo5".
			Material mat = Resources.Load("Photos/" + "Photo" + (PlayerInfo.CurrentLevel + 2), typeof(Material)) as Material;
			nextLevelPhoto.renderer.material = mat;
		}
		// Hidden until UnlockLevelAnim fades it in.
		nextLevelPhoto.active = false;
		
		continueText.text = TextManager.Get("Tap to continue");


	}
	
	/// <summary>
	/// Widens the background's x scale and shifts the status text and progress bar x positions by
	/// ScreenInfo.WidthFactor. For example, a factor of 1.2 moves x = 4 to x = 4.8.
	/// </summary>
	public void FixSprites() {
		
		Vector3 t = background.transform.localScale;
		t.x *= ScreenInfo.WidthFactor;
		background.transform.localScale = t;
		
		t = statusText.transform.position;
		t.x *= ScreenInfo.WidthFactor;
		statusText.transform.position = t;
		
		t = progress.transform.position;
		t.x *= ScreenInfo.WidthFactor;
		progress.transform.position = t;
		
	}
	
	/// <summary>
	/// Scales the three tutorial texts uniformly on every axis by the same width factor.
	/// </summary>
	public void FixTutorialObjects() {
		
		Vector3 t = TutorialObjects.TutorialText.transform.localScale;
		t *= ScreenInfo.WidthFactor;
		TutorialObjects.TutorialText.transform.localScale = t;
		
		t = TutorialObjects.UnitPopupText.transform.localScale;
		t *= ScreenInfo.WidthFactor;
		TutorialObjects.UnitPopupText.transform.localScale = t;
		
		t = TutorialObjects.ContinueText.transform.localScale;
		t *= ScreenInfo.WidthFactor;
		TutorialObjects.ContinueText.transform.localScale = t;
		
	}
	
	/// <summary>
	/// In story mode the current level is restored first, so the level and day data, bunker life
	/// and gun positions all come from PlayerInfo.
	/// </summary>
	public void SetLevel(int levNo) {
		
		
		if(!PlayerInfo.IsSurvival)
			PlayerInfo.RestoreCurrentLevel();
		levNo = PlayerInfo.CurrentLevel;
		
		LevelInfo.SetCurrentLevel(levNo);
		
		LevelInfo.currentLevel.SetDay(PlayerInfo.CurrentLevelDay);

		Bunker.SetLife(LevelInfo.currentLevel.bunkerLife);
		Bunker.SetGunPositions(LevelInfo.currentLevel.gunPositions);
		
		Texture2D tex = null;
		
		string background = LevelInfo.currentLevel.background;
		
		// Survival mode uses the player's fixed background level if one is set, otherwise a random
		// one. It takes that level's background and gun positions, which override the ones set
		// above.
		if (PlayerInfo.IsSurvival) {
			
			Level chosenLevel;
			
			if (PlayerInfo.CurrentLevelObj.backgroundLevel != null) {
				chosenLevel = PlayerInfo.CurrentLevelObj.backgroundLevel;
			}
			else {
				chosenLevel = LevelInfo.RandomBackgroundLevel();
			}
			
			background = chosenLevel.background;			
			Bunker.SetGunPositions(chosenLevel.gunPositions);
			
		}
		
		// Editor and desktop players load the background through TextureLoader.LoadTexture. Every
		// other platform loads it from Resources. Both use the path "Backgrounds/<name>".
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXDashboardPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer) {
			tex = TextureLoader.LoadTexture("Backgrounds/" + background);
		}
		else {
			tex = TextureLoader.LoadTextureFromResources("Backgrounds/" + background);
		}

		// `this.` is needed because the local string `background` hides the field.
		this.background.renderer.material.SetTexture("_MainTex", tex);

	}
	
	public void Execute(StateManager manager) {

			if (Input.GetMouseButtonDown(0))
			{
				// A raycast with a zero direction tests which 2D collider lies under the tap
				// point. Hitting either share button posts the level name and ends this frame's
				// processing.
				Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				RaycastHit2D hit = Physics2D.Raycast(wp, Vector2.zero);
				if (hit.collider != null && hit.collider.name == "FBBtn")
				{
					FacebookFeed.PostOnWallUnlockedLevel(LevelInfo.Get(PlayerInfo.CurrentLevel).Name());
					return;
				}

				if (hit.collider != null && hit.collider.name == "TwitterBtn")
				{
					TwitterFeed.PostOnWallUnlockedLevel(LevelInfo.Get(PlayerInfo.CurrentLevel).Name());
					return;
				}

			}
		
		
		// This check comes before the isAnim return, so the tap callback still fires while the
		// unlock animation keeps isAnim true.
		if (actionAfterTap != null && Input.GetMouseButtonDown(0)) {
			
			facebookContainer.SetActive(false);
			
			actionAfterTap();
			actionAfterTap = null;
			
		}
		
		// During animations only the guns sequence advances. The early return skips spawning, the
		// progress bar and gameplay input.
		if (isAnim) {
			if (gunsAnim && !gunsAnimInitialized) {
				InitGunsAnim();
			}
			
			if (gunsAnimShoot) {
				
				// Once the shooting time runs out, the guns tween away and both flags reset. A
				// later GunsAnim call can then start the sequence again.
				gunsAnimShootTime -= Time.deltaTime;
				if (gunsAnimShootTime < 0) {
					EndGunsAnim();
					gunsAnimShoot = false;
					gunsAnim = false;
					return;
				}
				
				lastGunsAnimShot -= Time.deltaTime;
				if (lastGunsAnimShot <= 0) {
					lastGunsAnimShot = gunsAnimShootDuration / 12;
					GunsAnimShoot();
				}
				
			}
			
			return;
		}
		
		// Below this point the game is live: units update, the progress bar follows the day's
		// progress, and taps are processed.
		unitSpawner.Update();
		
		UpdateProgress();
					
		if (Input.GetMouseButtonDown(0)) {
			inputResult = buttonChecker.Clicked();
		}
		
		// Acts on release so a press that started on a UI button does not also aim. The tap is
		// moved to the units' z plane before the crosshair check.
		if (Input.GetMouseButtonUp(0) && !inputResult) {
			
			PauseButton.TouchUp();
			
			Vector3 pos = cam.ScreenToWorldPoint(Input.mousePosition);
			pos.z = global::UnitSpawner.UNIT_Z;
			
			crosshairSetter.CheckAtPosition(pos);
			
		}
		
		// pause button check for android
		if (Input.GetKeyUp(KeyCode.Escape)) {
			// Escape toggles the pause: it opens PauseState from the game and returns to this
			// instance from the pause.
			if (StateManager.CurrentState.Type() == StateManager.GAME) {
				StateManager.ChangeState(new PauseState());
			}
			else if (StateManager.CurrentState.Type() == StateManager.PAUSE) {
				StateManager.ChangeState(GetInstance());
			}
		}
		
	}
	
	/// <summary>
	/// Sets the bar width to Progress × Width × 2. For example, progress 0.5 on a width of 10 gives
	/// 10. At 1.03 or more the bar keeps its last size. Survival mode has no bar.
	/// </summary>
	public void UpdateProgress() {
		
		if (PlayerInfo.IsSurvival) return;
		
		if (PlayerInfo.CurrentLevelDayObj.Progress < 1.03) {
			progress.SetSize(PlayerInfo.CurrentLevelDayObj.Progress * ScreenInfo.Width * 2, progress.height);
		}
		
	}
	
	/// <summary>
	/// Captures the camera position before shaking and restores it when the shake completes, so the
	/// camera ends where it started.
	/// </summary>
	public static void ShakeCamera(float duration, float strenght) {
		
		Vector3 pos = _instance.cam.transform.position;
	
		Tween shake = new Tween(_instance.cam.transform, duration,
			new TweenConfig()
				.shake(new Vector3(strenght, strenght, 0f) )
				.onComplete(delegate(AbstractTween tween) {
					_instance.cam.transform.position = pos;
				})
			);
		
		Go.addTween(shake);
		  
	}
	
	/// <summary>
	/// When the app loses focus during live play, the state switches to PauseState. This is skipped
	/// during animations, which run to completion.
	/// </summary>
	void OnApplicationPause(bool pause) {
		
		if (pause && StateManager.CurrentState.Type() == StateManager.GAME && !isAnim) {
			StateManager.ChangeState(new PauseState());
		}
		
	}
	
#endregion

#region GET SET

	/// <summary>
	/// Lazily creates the shared UIText on first access, using the same font arguments as Enter.
	/// </summary>
	public static UIText UIText {
		
		get {
			
			if (_instance.text == null) {
				_instance.text = new UIText(_instance.textToolkit, "impacto", "impacto.png");
			}
			
			return _instance.text;
			
		}
		
	}
	
	public static UnitSpawner UnitSpawner {

		get { return _instance.unitSpawner; }

	}

	public static GameObject Background {

		get { return _instance.background; }
		
	}
	
	public static ButtonChecker ButtonChecker {

		get { return _instance.buttonChecker; }
		
	}

	public static int KillCount {

		get { return _instance.killCount; }

	}
	
	public static bool AllowPause {
		
		get { return _instance.allowPause; }
		set { _instance.allowPause = value; }
		
	}

#endregion
	
#region UNIT METHODS

	/// <summary>
	/// Only keeps the unit tally in step. The unit argument is not read.
	/// </summary>
	public static void OutOfScreen(BaseUnit unit) {
		
		_instance.unitCount--;
		
	}
	
	/// <summary>
	/// Group units are not counted as kills. Units with a parent stop before the medal roll, so
	/// only top-level units can drop medals.
	/// </summary>
	public static void Killed(BaseUnit unit) {
		
		if (!unit.isGroup)
			_instance.killCount++;

		if (PlayerInfo.IsSurvival) {
			SurvivalScoreDisplay.SetScore(_instance.killCount);
		}
		
		if (unit.parent != null)
			return;
		
		// Draws an integer from 1 to 100 and compares it against cumulative chances. For example,
		// with gold 5, silver 10 and bronze 20: rolls 1–5 give gold, 6–15 silver, 16–35 bronze,
		// and 36–100 nothing.
		int medalProb = Random.Range(1, 101);
		
		if (medalProb <= unit.GoldMedalChance) {
			UnitFactory.SpawnGoldMedal(unit.transform.position);
			// On the first day of the first level, any medal also advances the tutorial.
			if(LevelInfo.currentLevel.id == "LEV_1" && PlayerInfo.CurrentLevelDay == 0)//update for tutorial
				TutorialLauncher.UpdateForTut("medal");
			
		}
		else if (medalProb <= unit.GoldMedalChance + unit.SilverMedalChance) {
			UnitFactory.SpawnSilverMedal(unit.transform.position);
			if(LevelInfo.currentLevel.id == "LEV_1" && PlayerInfo.CurrentLevelDay == 0)//update for tutorial
				TutorialLauncher.UpdateForTut("medal");
		}
		else if (medalProb <= unit.GoldMedalChance + unit.SilverMedalChance + unit.BronzeMedalChance) {
			UnitFactory.SpawnBronzeMedal(unit.transform.position);
			if(LevelInfo.currentLevel.id == "LEV_1" && PlayerInfo.CurrentLevelDay == 0)//update for tutorial
				TutorialLauncher.UpdateForTut("medal");
		}
		
		
		
	}
	
#endregion
	
#region LEVEL END / START METHODS

	/// <summary>
	/// Locks pause, records the stars and pauses the spawner before picking what follows. A
	/// repeated level plays the day animation without advancing the day.
	/// </summary>
	public static void EndOfDay() {
		
		AllowPause = false;
		
		PlayerInfo.UpdateStars(Bunker.StarCount);
		
		if (!LevelInfo.IsSurvivalInt(PlayerInfo.CurrentLevel)&& PlayerInfo.CurrentLevel > 0)
		{
			PlayerInfo.UpdateRateApp();
		}

		UnitSpawner.Pause();

		if (PlayerInfo.IsRepeatingLevel) {
			
			_instance.EndOfDayAnim(true);
			
			return;
		}
		
		// NextDay runs only when HasNextDay is true. If it fails, the day is treated as the last
		// one and the level ends.
		if (LevelInfo.currentLevel.HasNextDay && LevelInfo.currentLevel.NextDay() ) {
			PlayerInfo.NextLevelDay();
			
			_instance.EndOfDayAnim();
			
		}
		else {
			EndOfLevel();
		}
		
	}
	
	/// <summary>
	/// Marks the current level finished before the animation, so a later save stores it.
	/// </summary>
	public static void EndOfLevel() {
		
		AllowPause = false;
		PlayerInfo.SetLevelFinished(PlayerInfo.CurrentLevel, true);
		
		_instance.EndOfLevelAnim(false);
		
	}
	
#endregion
	
#region START ANIMS
	
	/// <summary>
	/// Chain timing: a 1 s delay, a 0.8 s slide from y = Height down to centre, 1 s of tint, grow
	/// and shake ending in the explosion, two 0.1 s alpha steps that swap in the second line, then
	/// 1 s of growing ×90 while fading. That is about 4 s in total.
	/// </summary>
	public void IntroAnim() {
		
		AllowPause = false;
		
		isAnim = true;
		Fading.Set(0.5f);
		
		animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
		
		animText.text = PlayerInfo.CurrentLevelObj.Name() + ", " + TextManager.Get("Phase") + " " + (PlayerInfo.CurrentLevelDay + 1);
		if (PlayerInfo.IsSurvival) {
			animText.text = TextManager.Get("Prepare...");
		}
		
		Vector3 origScale = animText.transform.localScale;
		Color origColor = animText.renderer.material.color;
		
		TweenChain tc = new TweenChain();
		tc.appendDelay(1f);
		tc.append(new Tween(animText.transform, 0.8f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseOutBack)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_in", 1f, 0.5f);
			})
		));
		
		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.materialColor(new Color(1, 0, 0, 0.8f))
			.scale(new Vector3(1.2f, 1.2f, 1.2f), true)
			.shake(new Vector3(5, 5, 0))
			.onComplete(delegate(AbstractTween tween) {
				introExplosion.gameObject.SetActiveRecursively(true);
				introExplosion.Play();
				SoundManager.PlaySound("grenade_hit");
			})
		));

		tc.append(new Tween(animText.transform, 0.1f,
			new TweenConfig()
			.materialColor(new Color(1, 0, 0, 0))
			.onComplete(delegate(AbstractTween tween) {
				animText.text = TextManager.Get("DEFEND!");
				ShakeCamera(0.35f, 10);
			})));
		tc.append(new Tween(animText.transform, 0.1f,
			new TweenConfig()
			.materialColor(new Color(1, 0, 0, 0.6f))
		));
		
		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.scale(new Vector3(90, 90, 90), true)
			.materialColor(new Color(1, 0, 0, 0))
			.onComplete(delegate(AbstractTween tween) {
					
				// Restores the text's scale, rotation, colour and top position for the next
				// animation, then re-enables play and pausing.
				Fading.FadeIn(0.3f);
				isAnim = false;
				animText.transform.localScale = origScale;
				animText.transform.rotation = Quaternion.identity;
				animText.renderer.material.color = origColor;
				animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
				
				DamageDisplay.ShowText();
				AllowPause = true;
				
			}))
		);
		
		Go.addTween(tc);
		tc.play();
		
		// Runs immediately and does not wait for the chain.
		ScoreDisplay.Show();
	
		
	}
	
	/// <summary>
	/// Alternative intro with fixed English strings. It chains four 1 s tweens, each moving the
	/// text down by Height: slide in, slide out and reset to the top as the second line, slide in
	/// while growing ×40 and tinting, then drop while shrinking to zero and spinning 480°.
	/// </summary>
	public void IntroAnim2() {
		
		isAnim = true;
		Fading.Set(0.5f);
		
		animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
		
		animText.text = PlayerInfo.CurrentLevelObj.Name() + ", Phase " + (PlayerInfo.CurrentLevelDay + 1);
		if (PlayerInfo.IsSurvival) {
			animText.text = "Prepare...";
		}

		Vector3 origScale = animText.transform.localScale;
		Color origColor = animText.renderer.material.color;
		
		TweenChain tc = new TweenChain();

		Tween moveUp = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseInOutCubic)
		);
		moveUp.setOnCompleteHandler(delegate(AbstractTween tween) {
			animText.text = "DEFEND!";
			animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
			SoundManager.PlaySound("slide_in");
		});
	
		Tween shrinkAndRotate = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.scale(Vector3.zero)
			.rotation(new Vector3(0, 0, 480), true)
			.setEaseType(EaseType.EaseOutCirc)
		);
		shrinkAndRotate.setOnCompleteHandler(delegate(AbstractTween tween) {
					
				Fading.FadeIn(0.3f);
				isAnim = false;
				animText.transform.localScale = origScale;
				animText.transform.rotation = Quaternion.identity;
				animText.renderer.material.color = origColor;
				DamageDisplay.ShowText();
				
			});

		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_out");
			})
			));

		tc.append(moveUp);

		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.scale(new Vector3(40, 40, 0), true)
			.materialColor(UIShopItem.priceRedCol)
			.setEaseType(EaseType.EaseOutExpo)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_out");
			})
		));
		
		tc.append(shrinkAndRotate);
		
		Go.addTween(tc);
		tc.play();
		
		ScoreDisplay.Show();
		SoundManager.PlaySound("slide_in");
	
		
	}
		
#endregion

#region END ANIMS

	/// <summary>
	/// Slides the result text to about 0.09 × Height from the top and holds it for 3.05 s. It then
	/// moves it up and off, swaps in the resupply text from the top, and drops it through. The
	/// final handler saves the player and loads the next scene. The main chain takes about 7.15 s.
	/// </summary>
	public void EndOfDayAnim(bool repeating = false) {
		
		AllowPause = false;
		isAnim = true;
		DamageDisplay.SyncTextToFading(true);
		Fading.Fade(0.3f, 0.5f);

		animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
		
		animText.text = TextManager.Get("Defense successful!");
		
		Vector3 origScale = animText.transform.localScale;
		
		TweenChain tc = new TweenChain();
		
		Tween moveUp = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseInOutCubic)
		);
		moveUp.setOnCompleteHandler(delegate(AbstractTween tween) {
			animText.text = TextManager.Get("Resupply_game");
			animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
			SoundManager.PlaySound("slide_in");
		});
		
		Tween moveDown = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseInOutCubic)
		);
		moveDown.setOnCompleteHandler(delegate(AbstractTween tween) {
			isAnim = false;
			
			PlayerInfo.Save();
			
			// A repeat run clears its flag and returns to level select. A normal day goes to the
			// shop.
			if (PlayerInfo.IsRepeatingLevel) {
				PlayerInfo.IsRepeatingLevel = false;
				LoadingManager.LoadScene("LevelSelect");
			}
			else {
				LoadingManager.LoadScene("Shop");
			}
			
			
		});
		
		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height/1.1f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_out", 1f, 3.1f);
			})
			));
		
		tc.appendDelay(3.05f);
		
		tc.append(moveUp);
		
		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_out", 1f, 0.1f);
			})
		));
		
		tc.appendDelay(0.1f);
		
		tc.append(moveDown);
		
		
		Go.addTween(tc);
		tc.play();
		
		

		// Runs alongside the text. The stars panel rises by Height and shows this day's stars,
		// moves 0.1 higher and shows the level's best total, then after 3 s drops by Height / 1.5.
		TweenChain tcStars = new TweenChain();
		
		tcStars.append(new Tween(endDayStars, 1f,
			new TweenConfig()
			.position(new Vector3(0, ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				StarsAnim.StartAnim(true, Bunker.StarCount);
			})
			));
		
		tcStars.append(new Tween(endDayStars, 1.5f,
			new TweenConfig()
			.position(new Vector3(0, 0.1f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				StarsAnim.StartAnim(false, PlayerInfo.GetStarCountForLevel(PlayerInfo.CurrentLevel));
			})
			));
		
		tcStars.appendDelay(3f);

		tcStars.append(new Tween(endDayStars, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height/1.5f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			)
		);
		
		Go.addTween(tcStars);
		tcStars.play();

		SoundManager.PlaySound("slide_in");
		
	}
	
	/// <summary>
	/// The isAnim guard drops a second call while any animation runs. With testOnly set, the hold
	/// shrinks to 0.01 s, the stars chain is skipped and the final handler only fades in without
	/// changing progress.
	/// </summary>
	public void EndOfLevelAnim(bool testOnly) {
		
		if (isAnim) return;
		
		AllowPause = false;
		isAnim = true;
		DamageDisplay.SyncTextToFading(true);
		Fading.Fade(0.3f, 0.5f);
		
		animText2.transform.position = new Vector3(ScreenInfo.Width, 0, 0);
		animText2.gameObject.SetActiveRecursively(true);
		
		animText.transform.position = new Vector3(0, ScreenInfo.Height, 0);
		
		animText.text = TextManager.Get("Defense successful!");
		
		Vector3 origScale = animText.transform.localScale;
		
		TweenChain tc = new TweenChain();
		
		Tween moveUp = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseInOutCubic)
		);
		// Swaps in the level name, wrapped at 22 characters, off the left edge, and "Good job!"
		// off the right edge. It starts GunsAnim, which Execute drives because isAnim stays true,
		// and slides the second text in after 0.4 s.
		moveUp.setOnCompleteHandler(delegate(AbstractTween tween) {

			animText.text = Func.BreakText(LevelInfo.currentLevel.Name() + " " + TextManager.Get("defended."), 22);
			animText.transform.position = new Vector3(-ScreenInfo.Width, ScreenInfo.Height / 20, 0);
			
			animText2.text = TextManager.Get("Good job!");
			animText2.transform.position = new Vector3(ScreenInfo.Width, -ScreenInfo.Height / 14, 0);
			
			GunsAnim();
			SoundManager.PlaySound("slide_in");
			
			Go.to(animText2.transform, 0.6f,
				new TweenConfig()
				.setDelay(0.4f)
				.position(new Vector3(-ScreenInfo.Width, 0f, 0), true)
				.setEaseType(EaseType.EaseOutCirc)
				.onComplete(delegate(AbstractTween tween2) {
					
				
				})
			);
			
			Fading.Fade(2f, 1f);
			
		});
		
		Tween moveDown = new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseInOutCubic)
		);
		moveDown.setOnCompleteHandler(delegate(AbstractTween tween) {
			
			if (testOnly) {
				Fading.FadeIn(0.01f);
				return;
			}
			
			Fading.FadeOut(0.3f);
			
			// The last four level slots end the game. For example, with 20 levels, finishing level
			// index 16 or higher loads the ending scene.
			if (PlayerInfo.CurrentLevel >= LevelInfo.LevelCount- 4) {
				PlayerInfo.GameFinished = true;
				PlayerInfo.Save();
				LoadingManager.LoadScene("Ending");
			}
			else {
				
				// Advances to the next level. An already unlocked level goes straight to level
				// select. A newly reached story level is unlocked and handed to UnlockLevelAnim,
				// which needs a tap to continue.
				PlayerInfo.CurrentLevel++;
				
				if (PlayerInfo.IsLevelUnlocked(PlayerInfo.CurrentLevel)) {
					LoadingManager.LoadScene("LevelSelect");
				}
				else {
					if (!LevelInfo.IsSurvival(LevelInfo.Get(PlayerInfo.CurrentLevel))) {
						PlayerInfo.UnlockLevel(PlayerInfo.CurrentLevel);
						UnlockLevelAnim();
					}
				}
		
			}
		});
		
		tc.append(new Tween(animText.transform, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height/1.1f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				SoundManager.PlaySound("slide_out", 1f, 4.4f);
			})
			));
		
		tc.appendDelay(testOnly ? 0.01f : 4.35f);
		
		tc.append(moveUp);
		
		tc.append(new Tween(animText.transform, 0.6f,
			new TweenConfig()
			.position(new Vector3(ScreenInfo.Width, 0f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween2) {
				
			})
		));
		
		// Pulses the second text for 8 ping-pong iterations of 0.3 s, about 2.4 s, then drops it
		// off screen.
		tc.append(new Tween(animText2.transform, 0.3f,
			new TweenConfig()
			.scale(new Vector3(1.2f, 1.2f, 1.2f), true)
			.setIterations(8, LoopType.PingPong)
				.onComplete(delegate(AbstractTween tween) {
				
				SoundManager.PlaySound("slide_out", 1f, 0.1f);
						
				Go.to(animText2.transform, 1f,
						new TweenConfig()
						.position(new Vector3(0, -ScreenInfo.Height, 0), true)
						.setEaseType(EaseType.EaseInOutCubic)
						);
						
		})));
		
		tc.append(moveDown);
		
		Go.addTween(tc);
		tc.play();
		
		TweenChain tcStars = new TweenChain();
		
		tcStars.append(new Tween(endDayStars, 1f,
			new TweenConfig()
			.position(new Vector3(0, ScreenInfo.Height, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				StarsAnim.StartAnim(true, Bunker.StarCount);
			})
			));
		
		tcStars.append(new Tween(endDayStars, 1.5f,
			new TweenConfig()
			.position(new Vector3(0, 0.1f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			.onComplete(delegate(AbstractTween tween) {
				StarsAnim.StartAnim(false, PlayerInfo.GetStarCountForLevel(PlayerInfo.CurrentLevel));
			})
			));
		
		tcStars.appendDelay(3f);

		tcStars.append(new Tween(endDayStars, 1f,
			new TweenConfig()
			.position(new Vector3(0, -ScreenInfo.Height/1.5f, 0), true)
			.setEaseType(EaseType.EaseOutCirc)
			)
		);
		
		if(!testOnly){
			Go.addTween(tcStars);
			tcStars.play();
		}
		

		SoundManager.PlaySound("slide_in");
				
		
	}
	
#endregion
	
#region GUNS ANIM
	
	/// <summary>
	/// Spawns one gun at the bottom-left corner off screen at double x and y scale, with its barrel
	/// drawn on layer 500. The flags make Execute call InitGunsAnim on the next frame.
	/// </summary>
	public void GunsAnim() {
		
		guns = new Gun[1];
				
		Gun gun = ((GameObject)(GameObject.Instantiate(gunPrefab, new Vector3(-ScreenInfo.Width, -ScreenInfo.Height, 0), Quaternion.identity))).GetComponent<Gun>();
		
		Vector3 scale = gun.transform.localScale;
		scale.x *= 2;
		scale.y *= 2;
		gun.transform.localScale = scale;
		
		UnitFactory.AnimationsSM.AddSprite(gun.barrel);
		gun.barrel.SetDrawLayer(500);
		
		guns[0] = gun;

		gunsAnim = true;
		gunsAnimInitialized = false;
		
		
	}

	/// <summary>
	/// Moves the gun to a fixed point with z rotation 350 over 0.2 s. Shooting starts only when
	/// that move completes, and the shot timer is reset here so every run shoots for the full
	/// duration.
	/// </summary>
	protected void InitGunsAnim() {
		
		if (gunsAnimInitialized) return;
		
		Gun gun = guns[0];
		
		Vector3 newPos = new Vector3(-ScreenInfo.Width/2 + 0 * ScreenInfo.Width / 16, guns.Length/2f / guns.Length * ScreenInfo.Height/4.3f - ScreenInfo.Height/2 * 10, 0);
		
		Tween moveTween = Go.to(gun.transform, 0.2f
			, new TweenConfig()
				.position(newPos, false)
				.rotation(new Vector3(0, 0, 350), false)
				.setEaseType(EaseType.Linear));
			
		moveTween.setOnCompleteHandler(delegate(AbstractTween tween) {
			gunsAnimShoot = true;
		});
		
		
		gunsAnimShootTime = gunsAnimShootDuration;
		
		gunsAnimInitialized = true;
		
	}
	
	/// <summary>
	/// Fires at a random point with x within ±Width/3 and y between 0 and Height/3, with a sound
	/// call and a short camera shake.
	/// </summary>
	protected void GunsAnimShoot() {
		
		guns[0].Shoot(false);
		guns[0].SpawnBulletHit(new Vector3(Random.Range(-ScreenInfo.Width/3, ScreenInfo.Width/3), Random.Range(0, ScreenInfo.Height/3), 0));
		
		SoundManager.PlaySound("tank_gun_hit", Random.Range(2f, 3f));
		ShakeCamera(0.15f, 5);
		
	}
	
	/// <summary>
	/// Moves each gun down by Height/3 over 0.7 s. The guns are not destroyed here.
	/// </summary>
	protected void EndGunsAnim() {
		
		for (int i = 0; i < guns.Length; i++) {
			Go.to(guns[i].transform, 0.7f
			, new TweenConfig()
				.position(new Vector3(0, -ScreenInfo.Height/3, 0), true)
				.setEaseType(EaseType.EaseInOutCubic));
			
		}
		
	}

	
#endregion
	
#region UNLOCKING
	
	/// <summary>
	/// Fades the unlock message in at screen centre over 1 s. Only then is the tap callback armed
	/// and the share buttons shown, so an early tap does nothing. The continue prompt follows 0.5 s
	/// later, and the next level's photo fades in alongside.
	/// </summary>
	public void UnlockLevelAnim() {
		
		
		
		
		AllowPause = false;
		isAnim = true;
		
		animText.renderer.material.color = new Color(1, 1, 1, 0);
		animText.transform.position = new Vector3(0, 0, 0);
		
		animText.text = LevelInfo.Get(PlayerInfo.CurrentLevel).Name() + " " + TextManager.Get("unlocked!");
		
		facebookContainer.GetComponent<TextMesh>().text = TextManager.Get("LET THEM KNOW");
		
		Vector3 origScale = animText.transform.localScale;
		
		TweenChain tc = new TweenChain();
		
		Tween t = new Tween(animText.transform, 1f,
			new TweenConfig()
			.materialColor(new Color(1, 1, 1, 1))
			.setEaseType(EaseType.EaseInOutCubic)
		);
		t.setOnCompleteHandler(delegate(AbstractTween tween) {
			actionAfterTap = new GameManager.ActionAfterTap(ToLevelSelect);
			facebookContainer.SetActive(true);
		});
		
		tc.append(t);
		tc.appendDelay(0.5f);
		tc.append(new Tween(continueText.transform, 0.5f,
			new TweenConfig()
			.materialColor(new Color(1, 1, 1, 1))
			.setEaseType(EaseType.EaseOutCirc)
		));
		
		
		Go.addTween(tc);
		tc.play();
		
		
		// NEXT LEVEL PHOTO
		
		nextLevelPhoto.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0f);
		nextLevelPhoto.active = true;
		
		Go.to(nextLevelPhoto.transform, 1f
			, new TweenConfig()
				.materialColor(new Color(0.5f, 0.5f, 0.5f, 1f))
				.setEaseType(EaseType.EaseInOutCubic));
		
		
	}
	
	/// <summary>
	/// Kills the running tweens on both texts, so the alpha fades here do not compete with them.
	/// The scene loads when the continue text's 0.2 s fade completes.
	/// </summary>
	public void ToLevelSelect() {
		
		AllowPause = false;
		
		Go.killAllTweensWithTarget(animText.transform);
		Go.killAllTweensWithTarget(continueText.transform);

		Go.to(nextLevelPhoto.transform, 0.2f
			, new TweenConfig()
				.materialColor(new Color(0.5f, 0.5f, 0.5f, 0f))
				.setEaseType(EaseType.EaseInOutCubic));

		
		UnityObjExtensions.alphaTo(animText, 0.2f, 0f, EaseType.Linear);
		Tween t = UnityObjExtensions.alphaTo(continueText, 0.2f, 0f, EaseType.Linear);
		
		t.setOnCompleteHandler(delegate (AbstractTween tween) {
			LoadingManager.LoadScene("LevelSelect");
		});
		
		
	}
	
#endregion
	
#region AUXILIARY METHODS

	/// <summary>
	/// The screen is centred on the origin, and the border widens every edge. For example, with
	/// width 10 and border 1, x must lie within [-6, 6].
	/// </summary>
	public static bool IsOnScreen(Vector3 pos, float additionalBorder) {
		
		return pos.x >= -ScreenInfo.Width / 2 - additionalBorder && pos.x <= ScreenInfo.Width / 2 + additionalBorder
		&& pos.y >= -ScreenInfo.Height / 2 - additionalBorder && pos.y <= ScreenInfo.Height / 2 + additionalBorder; 
		
	}
	
	public static bool IsOnScreen(Vector3 pos) {
		return IsOnScreen(pos, 0);
	}

#endregion
	
#region Coroutines

	/// <summary>
	/// Lets code without its own MonoBehaviour run coroutines on this instance. They stop when this
	/// object is destroyed or deactivated.
	/// </summary>
	public static void StartCor(IEnumerator routine) {
		_instance.StartCoroutine(routine);
	}

	private delegate void ActionAfterTap();

#endregion
	
#region GETTERS
	
	public static GameManager GetInstance() { return _instance; }
	
#endregion

	/// <summary>
	/// Pauses units and bunker and sets `paused`, so the next Enter only resumes.
	/// </summary>
	public void Exit(StateManager manager)
	{
		unitSpawner.Pause();
		Bunker.Pause();
		paused = true;
		DamageDisplay.HideText();
	}
	
	/// <summary>
	/// Kills tweens on the text and guns, then every tween, so no chain or completion handler from
	/// this scene carries into the next.
	/// </summary>
	private void OnDestroy()
	{
		if (animText != null)
			Go.killAllTweensWithTarget(animText.transform);
		
		if (guns != null) {
			for (int i = 0; i < guns.Length; i++) {
				if (guns[i] != null) {
					Go.killAllTweensWithTarget(guns[i].transform);
				}
			}
		}
		Go.killAllTweens();
	}
		
	/// <summary>
	/// Counts frames over fpsFrequency seconds of real time. For example, 30 frames in 0.5 s gives
	/// 60.
	/// </summary>
	private IEnumerator FPS() {
	     for (;;) {
	        // Capture frame-per-second
	        int lastFrameCount = Time.frameCount;
	        float lastTime = Time.realtimeSinceStartup;
	        yield return new WaitForSeconds(fpsFrequency);
	        float timeSpan = Time.realtimeSinceStartup - lastTime;
	        int frameCount = Time.frameCount - lastFrameCount;
	        // Display it
	        fps = Mathf.RoundToInt(frameCount / timeSpan);
	    }
	}
	
}
