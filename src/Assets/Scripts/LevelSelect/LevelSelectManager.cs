/*
 * Drives a level-select screen in which each level is a photo in a stacked deck, and the index of
 * the top photo is the selected level. Start stretches the layout to the screen width, scatters
 * the photos, selects PlayerInfo.CurrentLevel and builds the fade overlay and the confirm dialog.
 * Arrow keys, named UI buttons and touch releases lead to _NextPhoto, _PrevPhoto or EnterLevel;
 * the photo transitions animate with Go tweens and call SetLevel inside a completion handler to
 * refresh the text, lock overlay, buttons, day counter and stars. The shared inputLocked flag is
 * set when a transition starts and cleared by the startup timer, the caption's return tween or the
 * dialog's slide-out. The dialog stores a sender string, and its yes and no buttons pass that
 * string to Clicked or ClickedNo.
 */
using UnityEngine;

public class LevelSelectManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake and read by every static member, so those members need Awake to have run; if a
	/// second manager wakes, it replaces the first.
	/// </summary>
	private static LevelSelectManager instance;
	
	public TextMesh levelText, unlockText;
	public Transform background;
	public TextMesh captionText;
	public Transform photosHolder;
	public Transform[] photos;
	public Transform topPhoto, bottomPhoto, bottomButtons;	
	public PackedSprite[] stars;
	public PackedSprite btnFight, btnLocked, btnScore, btnReset, phaseBg, btnNext, btnPrev, btnExit, locked, lockedQuestionMarks;
	public UIToolkit textToolkit;

	public GameObject repeatBg;
	
	/// <summary>
	/// topPhotoInd is both the index of the front photo and the selected level number; it stays -1
	/// until SetTopPhoto accepts an index. bottomPhotoInd is the photo placed deepest.
	/// </summary>
	public int topPhotoInd = -1, bottomPhotoInd;
	public bool inputLocked = false;
	/// <summary>
	/// Depth given to the front photo and the depth step for each photo behind it, applied in
	/// SetTopPhoto.
	/// </summary>
	protected float zIndexStart = 500, zIndexOffset = 20;
	/// <summary>
	/// Seconds of input blocking after the scene starts, counted down in Update.
	/// </summary>
	protected float blockInputTime = 0.5f;
	
	public static Color redColor = new Color(0.63529414f, 0f, 0.003921569f, 1f);
	public static Color blackColor = new Color(0.13725491f, 0.13725491f, 0.13725491f, 1f);
	public static Color arrowColor = new Color(0.5529412f, 0.5529412f, 0.5529412f, 1f);
	public TextMesh dayzText;
	
	void Awake() {
		LevelSelectManager.instance = this;
		LoadingManager.Reset();
		// Input starts locked; the Update countdown releases it.
		inputLocked = true;
	}
	
	// Use this for initialization
	void Start () {
		LoadingManager.Reset();
		ScreenInfo.FixUIToolkitCamera(UI.UICamera);
		
		Application.targetFrameRate = 60;
		
		GameMusic.volumeTo (1f, 1f);
		
		Fading.Fade (0.01f, 0);
		blockInputTime = 0.5f;
		inputLocked = true;
		
		// The background only gets its x scale stretched; its position stays put.
		FixObject (background, true, false);
		for(int i = 0; i < photos.Length; i++) {
			FixObject (photos[i], true, true);
		}
		FixObject (levelText.transform, true, true);
		FixObject (unlockText.transform, true, true);
		FixObject (captionText.transform, true, false);
		
		
		
		FixObject(btnExit.transform, true, true);
		FixObject(btnPrev.transform, true, true);
		FixObject(btnNext.transform, true, true);
		
		
		// This text system must exist before CreateModal, which adds the dialog's text instances
		// to it.
		text = new UIText(textToolkit, "impacto", "impacto.png");
		dayzText.renderer.material.color = redColor;
		levelText.renderer.material.color = blackColor;		
		// The unlock hint starts fully transparent; SetText fades it in only for locked levels.
		unlockText.renderer.material.color = new Color (blackColor.r, blackColor.g, blackColor.b, 0);
		
		
		PlayerInfo.Init();
		// Level 0 is unlocked every time the screen opens.
		PlayerInfo.UnlockLevel(0);
		
		btnFight.DoAnim (TextManager.language);
		btnLocked.DoAnim (TextManager.language);
		
		phaseBg.DoAnim (TextManager.language);
		btnReset.DoAnim (TextManager.language);
		
		
		// Assigned before SetLevel, because SetText wraps unlockText.text in place.
		unlockText.text = TextManager.Get ("DEFEND PREVIOUS LOCATION TO UNLOCK!");
		
		PreparePhotos ();
		// The level number is also used as a photo index, so it must be within photos for topPhoto
		// to be assigned before it is used two lines below.
		SetLevel (PlayerInfo.CurrentLevel);
		SetCaption (PlayerInfo.CurrentLevel);
		
		// eulerAngles.z lies in [0, 360), so rotating by its negative brings the tilt that
		// PreparePhotos gave the selected photo back to zero and leaves it upright.
		topPhoto.RotateAround (photosHolder.position, Vector3.forward, -topPhoto.rotation.eulerAngles.z);
		ShowBottomButtons ();
		
		CreateFade ();
		CreateModal ();
	}
	
	/// <summary>
	/// Stretches an object horizontally by ScreenInfo.WidthFactor: with scale set it multiplies
	/// localScale.x, and with position set it multiplies position.x. The exit button is the
	/// exception for scale: it keeps its scale and instead moves outward by half the width it would
	/// gain. Example: width 100 and factor 1.2 give widthDif (120 - 100) / 2 = 10, so a button left
	/// of centre moves 10 further left.
	/// </summary>
	public void FixObject(Transform obj, bool scale, bool position) {
		Vector3 scl = obj.transform.localScale;
		scl.x *= ScreenInfo.WidthFactor;
		
		if (scale) {
			if (obj.name == btnExit.name) {
				scl = obj.localScale;
				float newScale = scl.x * ScreenInfo.WidthFactor;
				float width = obj.GetComponent<PackedSprite>().width;
				float widthDif = width * newScale - width;
				widthDif/=2;
				Vector3 pos = obj.position;
				if (pos.x < 0) {
					pos.x -= widthDif;
				} else {
					pos.x += widthDif;
				}
				obj.position = pos;
			} else {
				obj.transform.localScale = scl;
			}
			
		}
		
		// scl now holds the position, reused so x can be stretched the same way.
		scl = obj.transform.position;
		scl.x *= ScreenInfo.WidthFactor;
		
		if (position) {
			obj.transform.position = scl;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// While the timer is at or above zero it forces the lock on every frame, overriding any
		// other code. Once it drops below zero it unlocks a single time, and because it stays
		// negative the branch never runs again.
		if (blockInputTime >= 0) {
			blockInputTime -= Time.deltaTime;
			inputLocked = true;
			if (blockInputTime < 0) {
				inputLocked = false;
			}
		}
		
		if (inputLocked) {
			return;
		}
		
		if (Input.GetKeyUp (KeyCode.RightArrow) || Input.GetKeyUp (KeyCode.Menu)) {
			_NextPhoto();
		} else if (Input.GetKeyUp (KeyCode.LeftArrow)) {
			_PrevPhoto();
		} else if (Input.GetKeyUp (KeyCode.UpArrow) && !btnFight.IsHidden()) {
			inputLocked = true;
			EnterLevel();
		} else if (Input.GetKeyUp (KeyCode.Escape)) {
			LoadingManager.LoadScene ("MainMenu");
		}	
	}
	
	public static bool InputLocked {
		get {
			return instance.inputLocked;
		} set {
			instance.inputLocked = value;
		}
	}
	
	public static GameObject RepeatBg {
		get {
			return instance.repeatBg;
		}
	}
	
	protected UIFadingButton noBtn, yesBtn;
	protected UIText text;
	
	public UISprite modal;
	public UIButton fade;
	public UITextInstance modalText, yesText, noText;
	
	/// <summary>
	/// Sender of the open dialog, or null while it is closed; the yes and no handlers ignore
	/// touches while it is null.
	/// </summary>
	protected string modalSender = null;
	
	/// <summary>
	/// Full-screen black quad that starts transparent and hidden; _Fade controls it.
	/// </summary>
	protected void CreateFade() {
		fade = UIButton.create(textToolkit, "black_pixel.png", "black_pixel.png", 0, 0, 1);
		fade.setSize(ScreenInfo.Width, ScreenInfo.Height);
		fade.positionCenter();
		fade.position = new Vector3(0, 0, 10);
		fade.color = new Color (0, 0, 0, 0);
		fade.hidden = true;
	}
	
	/// <summary>
	/// The overlay is unhidden before any fade toward a visible alpha, and after the tween it is
	/// hidden again only if it ended at alpha 0.
	/// </summary>
	public void _Fade(float duration, float toAlpha) {
		if (toAlpha != 0) {
			fade.hidden = false;
		}
		fade.alphaTo (duration, toAlpha, Easing.Linear.easeIn).onComplete += delegate() {
			fade.hidden = fade.color.a == 0;
		};
	}
	
	/// <summary>
	/// Gives each photo a random tilt of up to 10 degrees about the holder centre and a random
	/// shift of up to 5 on x and 7 on y.
	/// </summary>
	public void PreparePhotos() {
		for (int i = 0; i < photos.Length; i++) {
			float rot = Random.Range (-10f, 10f);
			photos[i].RotateAround (photosHolder.position, Vector3.forward, rot);
			Vector3 pos = photos[i].position;
			pos.x += Random.Range (-5f, 5f);
			pos.y += Random.Range (-7f, 7f);
			photos[i].position = pos;
		}
	}
	
	/// <summary>
	/// The lock overlay's current alpha is read to decide if a fade is needed, so a fade toward the
	/// value it already has is never started.
	/// </summary>
	public void SetLevel(int levelNo) {
		SetText (levelNo);
		
		bool wasLocked = locked.alpha() > 0;
		SetTopPhoto(levelNo);
		if (PlayerInfo.IsLevelUnlocked (levelNo)) {
			if (wasLocked) {
				locked.alphaTo (0.2f, 0);
			}
		} else {
			if (!wasLocked) {
				locked.alphaTo (0.2f, 1);
			}
		}
		
		
		SetCaption (levelNo);
		SetBottomButtons (levelNo);
		SetDaysText (levelNo);
		SetStars (levelNo);
	}
	
	public void SetCaption(int levelNo) {
		captionText.text = LevelInfo.Get (levelNo).Name ();
	}
	
	/// <summary>
	/// For an unlocked level the briefing is wrapped at 43 characters, but levelText's alpha is
	/// left as is; the photo transitions fade it back in. For a locked level the briefing is hidden
	/// at once and the unlock hint fades in.
	/// </summary>
	public void SetText(int levelNo) {
		if (PlayerInfo.IsLevelUnlocked (levelNo)) {
			unlockText.alphaTo(0.2f, 0);
			levelText.text = Func.BreakText (LevelInfo.Get (levelNo).Briefing(), 43);
		} else {
			Color col = levelText.renderer.material.color;
			col.a = 0;
			levelText.renderer.material.color = col;
			unlockText.text = Func.BreakText(unlockText.text, 43);
			unlockText.alphaTo(0.2f, 1);
		}
	}
	
	public void SetDaysText(int levelNo) {
		if (PlayerInfo.IsLevelUnlocked (levelNo)) {
			if (PlayerInfo.IsLevelFinished(levelNo)) {
				dayzText.text = "-";
			} else {
				// LevelDay is shown plus one over the level's day count; for example LevelDay 2
				// with 5 days reads "3/5". Finished levels show "-" and locked ones "1/?".
				dayzText.text = "" + (PlayerInfo.LevelDay(levelNo) + 1) +"/" + LevelInfo.LevelDayCount(levelNo);
			}
		} else {
			dayzText.text = "1/?";
		}
	}
	
	/// <summary>
	/// Reorders depth in a circle starting at ind. With 4 photos and ind 2, photos 2, 3, 0 and 1
	/// get z 500, 520, 540 and 560, so photo 1 becomes the bottom. An index out of range leaves
	/// every field unchanged.
	/// </summary>
	public void SetTopPhoto(int ind) {
		if (ind < 0 || ind >= photos.Length) return;
		
		for (int i = 0; i < photos.Length; i++) {
			int j = (ind + i) % photos.Length;
			
			Vector3 pos = photos[j].position;
			pos.z = zIndexStart + i * zIndexOffset;
			photos[j].position = pos;
			
			if (i == photos.Length-1) {
				bottomPhotoInd = j;
				bottomPhoto = photos[bottomPhotoInd];
			}
		}
		topPhotoInd = ind;
		topPhoto = photos[ind];
	}
	
	public static void NextPhoto() {
		instance._NextPhoto ();
	}
	
	/// <summary>
	/// Throws the front photo up and to the right, enlarged 1.25 times and spun, while the next
	/// photo is straightened. When that tween ends, SetLevel makes the next photo the front and
	/// pushes the thrown photo to the back by z. The thrown photo then returns to its original x
	/// and y.
	/// </summary>
	public void _NextPhoto() {
		inputLocked = true;
		
		Transform movingPhoto = topPhoto;
		Vector3 origPos = movingPhoto.position;
		Vector3 origScale = movingPhoto.localScale;
		float origRot = movingPhoto.eulerAngles.z;
		float randRot = -Random.Range (20f, 50f);
		
		Color textCol = levelText.renderer.material.color;
		Vector3 captionPos = captionText.transform.position;
		
		levelText.renderer.material.colorTo (0.45f, new Color (textCol.r, textCol.g, textCol.b, 0), MaterialColorType.Color);
		dayzText.alphaTo (0.2f, 0, EaseType.CircOut);
		for (int i = 0; i < stars.Length; i++) {
			stars[i].alphaTo (0.2f, 0);
		}
		
		// The caption collapses to zero height while moving up by 10% of the screen height,
		// relative to where it is.
		Go.to(captionText.transform, 0.35f, new TweenConfig().setDelay(0.1f).position (new Vector3(0, ScreenInfo.Height*0.1f, 0), true).scale (new Vector3 (13, 0, 1), false));
		
		// Wraps past the last photo back to index 0.
		int next = (topPhotoInd+1)%photos.Length;
		float currentRot = photos[next].rotation.eulerAngles.z;
		// Turns the angle into a signed one: 350 becomes -10, so the relative rotation of +10
		// below leaves the photo upright.
		if (currentRot >= 180) {
			currentRot = -(360 - currentRot);
		}
		


		Go.to (photos[next], 0.45f, new TweenConfig().setDelay(0.15f).rotation (new Vector3 (0, 0, -currentRot), true).setEaseType(EaseType.CubicIn));
		
		HideBottomButtons ();
		
		Go.to (movingPhoto, 0.45f, new TweenConfig().scale (new Vector3 (origScale.x * 1.25f, origScale.y * 1.25f, origScale.z), false)
			.position(new Vector3(origPos.x+ScreenInfo.Width*Random.Range(0.4f, 0.6f), origPos.y + ScreenInfo.Height*Random.Range(0.35f,0.4f), origPos.z), false)
			.rotation(new Vector3(0, 0, randRot), true)
			.setEaseType(EaseType.CubicInOut)
			).setOnCompleteHandler (delegate(AbstractTween tween) {
			// SetLevel calls SetTopPhoto, so topPhotoInd already refers to the new level when the
			// next check runs.
			SetLevel ((topPhotoInd+1)%photos.Length);
			
			if (PlayerInfo.IsLevelUnlocked (topPhotoInd)) {
				levelText.renderer.material.colorTo (0.25f, new Color (textCol.r, textCol.g, textCol.b, 1), MaterialColorType.Color);
			}
			
			// The caption bounces back to its stored position and scale; the end of this tween is
			// what unlocks input.
			Go.to (captionText.transform, 0.65f, new TweenConfig ().setDelay (0.1f).position (captionPos, false).scale (new Vector3 (13, 13, 1), false).setEaseType (EaseType.BounceOut)).setOnCompleteHandler (delegate(AbstractTween tween2) {
				inputLocked = false;
			});
			
			
			ShowBottomButtons ();
			
			
			// Its z is read after SetLevel, so the photo keeps its new place at the back. Rotating
			// by -randRot undoes the throw, and the extra random term gives it a new tilt of up to
			// 10 degrees.
			Go.to (movingPhoto, 0.25f, new TweenConfig().scale (origScale, false)
			       .position (new Vector3(origPos.x, origPos.y, movingPhoto.position.z), false)
			       .rotation(new Vector3(0, 0, -randRot + Random.Range (-10f, 10f)), true)
			       .setEaseType (EaseType.CubicIn)).setOnCompleteHandler (delegate(AbstractTween tween3) {
				dayzText.alphaTo (0.2f, 1, EaseType.CircOut);
				for (int i = 0; i < stars.Length; i++) {
					stars[i].alphaTo (0.2f, 1);
				}
			});
		});		
		
		
		
		
	}
	public static void PrevPhoto() {
		instance._PrevPhoto ();
	}
	
	/// <summary>
	/// Mirror of _NextPhoto: the bottom photo is thrown down and to the left, then
	/// SetLevel(bottomPhotoInd) brings it to the front by z, and it returns to its original x and
	/// y, ending upright.
	/// </summary>
	public void _PrevPhoto() {
		inputLocked = true;
		
		Transform movingPhoto = bottomPhoto;
		Vector3 origPos = movingPhoto.position;
		Vector3 origScale = movingPhoto.localScale;
		float randRot = Random.Range (20f, 50f);
		
		
		Color textCol = levelText.renderer.material.color;
		Vector3 captionPos = captionText.transform.position;
		
		levelText.renderer.material.colorTo (0.45f, new Color (textCol.r, textCol.g, textCol.b, 0), MaterialColorType.Color);
		dayzText.alphaTo (0.2f, 0, EaseType.CircOut);
		for (int i = 0; i < stars.Length; i++) {
			stars[i].alphaTo (0.2f, 0);
		}
		
		Go.to(captionText.transform, 0.35f, new TweenConfig().setDelay(0.1f).position (new Vector3(0, ScreenInfo.Height*0.1f, 0), true).scale (new Vector3 (13, 0, 1), false));
		
		HideBottomButtons ();
		
		Go.to (movingPhoto, 0.45f, new TweenConfig().scale (new Vector3 (origScale.x * 1.25f, origScale.y * 1.25f, origScale.z), false)
			.position(new Vector3(origPos.x-ScreenInfo.Width*Random.Range(0.5f, 0.6f), origPos.y - ScreenInfo.Height*Random.Range(0.4f,0.45f), origPos.z), false)
			.rotation(new Vector3(0, 0, randRot), true)
			.setEaseType(EaseType.CubicInOut)
			).setOnCompleteHandler (delegate(AbstractTween tween) {
			// Runs before SetLevel, so topPhoto is still the old front photo; that photo gets a
			// random relative tilt as it moves down the deck.
			Go.to (topPhoto, 0.2f, new TweenConfig ().rotation(new Vector3 (0, 0, Random.Range(-10f, 10f)), true).setDelay(0.2f));
			SetLevel (bottomPhotoInd);
			
			
			if (PlayerInfo.IsLevelUnlocked (topPhotoInd)) {
				levelText.renderer.material.colorTo (0.25f, new Color (textCol.r, textCol.g, textCol.b, 1), MaterialColorType.Color);
			}
			
			Go.to (captionText.transform, 0.65f, new TweenConfig ().setDelay (0.1f).position (captionPos, false).scale (new Vector3 (13, 13, 1), false).setEaseType (EaseType.BounceOut)).setOnCompleteHandler (delegate(AbstractTween tween2) {
				inputLocked = false;
			});
			
			
			ShowBottomButtons ();
			// Read after the throw has finished, so the angle includes randRot; the same signed
			// wrap as in _NextPhoto lets the relative rotation below end at zero tilt.
			float currentRot = movingPhoto.rotation.eulerAngles.z;
			if (currentRot >= 180) {
				currentRot = -(360 - currentRot);
			}
			Go.to (movingPhoto, 0.25f, new TweenConfig().scale (origScale, false)
			       .position (new Vector3(origPos.x, origPos.y, movingPhoto.position.z), false)
			       .rotation(new Vector3(0, 0, -currentRot), true)
			       .setEaseType (EaseType.CubicIn)
			       ).setOnCompleteHandler (delegate(AbstractTween tween3) {
				dayzText.alphaTo (0.2f, 1, EaseType.CircOut);
				for (int i = 0; i < stars.Length; i++) {
					stars[i].alphaTo (0.2f, 1);
				}
			});
		});
		
		
		
		
		
	}
	
	/// <summary>
	/// Stores the selected index as the current level and clears the repeat flag. The front photo
	/// then zooms to the origin at three times its scale while the screen fades, and the Shop scene
	/// loads when the zoom finishes. Input is locked by the callers, not here.
	/// </summary>
	public void EnterLevel () 
	{
		HideBottomButtons ();
		dayzText.setAlpha (0.0f);
		
		
		Fading.FadeOut (0.8f);
		PlayerInfo.CurrentLevel = topPhotoInd;
		
		PlayerInfo.IsRepeatingLevel = false;
		
		Go.to (topPhoto, 1.0f, new TweenConfig ().position (new Vector3(0.0f,0.0f,0.0f), false).scale (topPhoto.localScale*3.0f, false).setEaseType(EaseType.CubicOut)).setOnCompleteHandler (delegate(AbstractTween tween4) {
			LoadingManager.LoadScene ("Shop");
		});
	}
	
	/// <summary>
	/// Show and Hide move the buttons by 10% of the screen height relative to where they are, so
	/// calls must alternate or the row drifts.
	/// </summary>
	public void ShowBottomButtons() {
		Go.to (bottomButtons, 0.25f, new TweenConfig().position (new Vector3 (0, ScreenInfo.Height*0.1f, 0), true).setEaseType (EaseType.CircIn));
	}
	
	public void HideBottomButtons() {
		Go.to (bottomButtons, 0.25f, new TweenConfig().position (new Vector3 (0, -ScreenInfo.Height*0.1f, 0), true).setEaseType (EaseType.CircIn));
	}
	
	
	
	/// <summary>
	/// Unlocked and unfinished shows fight; finished shows reset instead of fight; locked shows the
	/// lock button. The score button is always hidden.
	/// </summary>
	public void SetBottomButtons(int levelNo) {
		if (PlayerInfo.IsLevelUnlocked (levelNo)) {
			btnFight.Hide (false);
			btnLocked.Hide (true);
			btnScore.Hide (true);
			btnReset.Hide (true);
			
			bool levelFinished = PlayerInfo.IsLevelFinished(levelNo);
			if (levelFinished) {
				btnReset.Hide (false);
				btnFight.Hide (true);
			}
		} else {
			btnFight.Hide (true);
			btnLocked.Hide (false);
			btnScore.Hide (true);
			btnReset.Hide (true);
		}
	}
	
	/// <summary>
	/// The first N stars show "on" and the rest "off", then each is paused so it holds that frame.
	/// The local count shadows the field, so the array is reached through this.stars.
	/// </summary>
	public void SetStars(int levelNo) {
		int stars = PlayerInfo.GetStarCountForLevel (levelNo);
		for (int i = 0; i < this.stars.Length; i++) {
			if (i < stars) {
				this.stars[i].PlayAnim ("on");
			} else {
				this.stars[i].PlayAnim ("off");
			}
			this.stars[i].PauseAnim();
		}
	}
	
	public static void ButtonClick(GameObject button) {
		instance._ButtonClick (button);
	}
	
	/// <summary>
	/// Dispatches on the GameObject name. The four navigation and action buttons lock input, tint
	/// for 0.2 s, then act and restore the colour saved before the tint. The click sound plays for
	/// every branch but not when input is locked, since that case returns first.
	/// </summary>
	public void _ButtonClick(GameObject button) {
		if (inputLocked) return;
		
		switch (button.name) {
		case "ButtonNext":
			inputLocked = true;
			Color c = btnNext.color;
			btnNext.colorTo (0.2f, new Color (1, 1, 0, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				_NextPhoto();
				btnNext.colorTo (0.3f, c);
			});
			
			break;
		
		case "ButtonPrev":
			inputLocked = true;
			c = btnPrev.color;
			btnPrev.colorTo (0.2f, new Color (1, 1, 0, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				_PrevPhoto();
				btnPrev.colorTo (0.3f, c);
			});
			
			break;
		
		case "ButtonFight":
			inputLocked = true;
			c = btnFight.color;
			btnFight.colorTo (0.2f, new Color (0.2f, 0.2f, 0.2f, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				EnterLevel();
				btnFight.colorTo (0.3f, c);
			});			
			break;
			
		case "ButtonReset":
			inputLocked = true;
			c = btnReset.color;
			btnReset.colorTo (0.2f, new Color (0.2f, 0.2f, 0.2f, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				btnReset.colorTo (0.3f, c);
				RepeatManager.Show (topPhotoInd);
			});
			
			break;
			
		case "RepeatBackButton":
			inputLocked = true;
			RepeatManager.Hide ();
			break;
			
		default:
			// Any other object tagged "Button" forwards the click to its own Button component, if
			// it has one.
			if (button.tag == "Button") {
				Button btn = button.GetComponent<Button>();
				if (btn != null) {
					btn.Clicked ();
				}
			}
			break;
		}
		
		SoundManager.PlayClickSound ();		
	}
	
	public static void ClickStart(Vector3 pos) {
		instance._ClickStart (pos);
	}
	
	public void _ClickStart(Vector3 pos) {
		if (inputLocked) return;
	}
	
	public static void ClickEnd(Vector3 pos) {
		instance._ClickEnd (pos);
	}
	
	/// <summary>
	/// Hit-tests the release point against the next and previous sprites; unlike _ButtonClick, the
	/// tint is restored to white instead of a saved colour.
	/// </summary>
	public void _ClickEnd(Vector3 pos) {
		if (inputLocked) return;
		
		if (btnNext.contains (pos)) {
			inputLocked = true;
			btnNext.colorTo (0.2f, new Color (1, 1, 0, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				_NextPhoto();
				btnNext.colorTo (0.3f, Color.white);
			});
		} else if (btnPrev.contains (pos)) {
			inputLocked = true;
			btnPrev.colorTo (0.2f, new Color (1, 1, 0, 0.6f)).setOnCompleteHandler (delegate(AbstractTween tween) {
				_PrevPhoto();
				btnPrev.colorTo (0.3f, Color.white);
			});
			
		}
	}
	
	/// <summary>
	/// Carries out the dialog's confirm action for the stored sender. For ButtonReset the selected
	/// level's stars, finished flag and days are cleared, and the listed tutorials of level 0 or 1
	/// are marked done. The stars, buttons and day text are then refreshed, and the dialog closes,
	/// which unlocks input once it has slid out.
	/// </summary>
	public void Clicked(string sender) {
		switch (sender) {
		case "ButtonReset":
			PlayerInfo.ResetStars (topPhotoInd);
			PlayerInfo.SetLevelFinished (topPhotoInd, false);
			PlayerInfo.ResetLevelDays(topPhotoInd);
			
			if (topPhotoInd == 0) {
				PlayerInfo.SetTutorialDone ("targeting", true);
				PlayerInfo.SetTutorialDone ("medal", true);
				PlayerInfo.SetTutorialDone ("multitargeting", true);
				PlayerInfo.SetTutorialDone ("grenade", true);
			} else if (topPhotoInd == 1) {
				PlayerInfo.SetTutorialDone ("artillery", true);
			}
			
			SetStars(topPhotoInd);
			btnReset.Hide (true);
			btnFight.Hide (false);
			SetDaysText (topPhotoInd);
			
			_HideModal ();
			break;
		case "ButtonInapps":
			_HideModal ();
			LoadingManager.LoadScene ("InApps");
			break;
		}
		
		SoundManager.PlayClickSound ();
	}
	
	/// <summary>
	/// Decline action. For ButtonInapps it closes the dialog, sets the ads next action to "Shop",
	/// shows a rewarded video and records the selected level's current day as LastAdPhase.
	/// </summary>
	public void ClickedNo(string sender) {
		switch (sender) {
		case "ButtonReset":
			_HideModal();
			break;
		case "ButtonInapps":
			_HideModal();
			AdsManager.NextAction="Shop";
			AdsManager.ShowAd(false,"rewardedVideoZone");
			
		
			PlayerInfo.LastAdPhase = PlayerInfo.LevelDay (topPhotoInd);
			break;
		}
		
		SoundManager.PlayClickSound ();
	}
	
	public static void ShowModal(string text, string sender) {
		instance._ShowModal (text, sender, TextManager.Get ("YES"), TextManager.Get ("NO"));
	}
	
	public static void ShowModal(string text, string sender, string yes, string no) {
		instance._ShowModal (text, sender, yes, no);
	}
	
	/// <summary>
	/// A btnTextScale of 0 selects the default 0.8 times FontFactor. The message is wrapped at
	/// lineLength (28 by default), the overlay fades to opaque, and the dialog slides in to 2.5% of
	/// the screen width. This method does not lock input.
	/// </summary>
	public void _ShowModal(string text, string sender, string yes, string no, int lineLength=28, float btnTextScale = 0) {
		if (btnTextScale == 0) {
			btnTextScale = 0.8f * ScreenInfo.FontFactor;
		}

		yesText.textScale = btnTextScale;
		noText.textScale = btnTextScale;
		
		_Fade (0.3f, 1);
		
		modalText.text = Func.BreakText (text, lineLength);
		
		Vector3 scl = modalText.localScale;
		// Assigned rather than multiplied, so opening the dialog many times never compounds the
		// stretch.
		scl.x = ScreenInfo.WidthFactor;
		modalText.localScale = scl;
		
		yesText.text = yes;
		noText.text = no;
		
		Vector3 modalTargetPos = modal.position;
		modalTargetPos.x = 0.025f * ScreenInfo.Width;
		
		modalSender = sender;
		modal.positionTo (0.35f, modalTargetPos, Easing.Exponential.easeOut);
	}
	
	public static void HideModal() {
		instance._HideModal ();
	}
	
	/// <summary>
	/// Fades the overlay out and slides the dialog to x = 1000. The sender is cleared at once, so
	/// taps made during the slide are ignored; input unlocks when the slide ends.
	/// </summary>
	public void _HideModal() {
		_Fade (0.1f, 0);
		
		Vector3 modalTargetPos = modal.position;
		modalTargetPos.x = 1000;
		modalSender = null;
		
		modal.positionTo (0.15f, modalTargetPos, Easing.Exponential.easeIn).onComplete += delegate() {
			inputLocked = false;
		};
	}
	
	/// <summary>
	/// The dialog covers 95% of the width and 38% of the height, with its centre at -H/2 + h/2 so
	/// its bottom edge sits at the screen bottom. For example, H = 640 gives h = 243.2 and y =
	/// -198.4. The text and both buttons are parented to it, so they move with it.
	/// </summary>
	public void CreateModal() {
		modal = new UISprite ();
		textToolkit.addSprite (modal);
		modal.setSpriteImage ("popup_bckgrnd.png");
		modal.setSize(0.95f * ScreenInfo.Width, 0.38f * ScreenInfo.Height);
		modal.zIndex = 8;
		modal.positionCenter ();
		modal.position = new Vector3(0.025f * ScreenInfo.Width, -ScreenInfo.Height/2+modal.height/2, 8);
		
		// The placeholder text is overwritten by every _ShowModal call.
		modalText = text.addTextInstance ("Do you really?", 0, 0, 0.65f * ScreenInfo.FontFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		modalText.parentUIObject = modal;
		modalText.positionFromCenter (-0.05f, 0);
		Vector3 scl = modalText.localScale;
		scl.x *= ScreenInfo.WidthFactor;
		modalText.localScale = scl;
		
		//yes
		yesBtn = UIFadingButton.create (textToolkit, "green_off.png", "green_on.png", 0, 0, 8);
		yesBtn.setSize(modal.width*0.29f, modal.height*0.29f);
		yesBtn.parentUIObject = modal;
		yesBtn.positionFromBottomLeft (0.08f, 0.07f);
		// The yes and no buttons act only while a sender is stored, which _ShowModal sets and
		// _HideModal clears.
		yesBtn.onTouchUpInside += delegate(UIButton sender) {
			if (modalSender != null) {
				Clicked (modalSender);
			}
		};
		

		
		yesText = text.addTextInstance ("YES", 0, 0, 0.8f * ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		yesText.parentUIObject = yesBtn;
		yesText.positionCenter ();
		
		//no
		noBtn = UIFadingButton.create (textToolkit, "red_off.png", "red_on.png", 0, 0, 8);
		noBtn.setSize(modal.width*0.29f, modal.height*0.29f);
		noBtn.parentUIObject= modal;
		noBtn.positionFromBottomRight (0.08f, 0.07f);
		noBtn.onTouchUpInside += delegate(UIButton sender) {
			if (modalSender != null) {
				ClickedNo (modalSender);
			}
		};
		

		
		noText = text.addTextInstance ("NO", 0, 0, 0.8f *ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		noText.parentUIObject = noBtn;
		noText.positionCenter ();
		
		Vector3 modalTargetPos = modal.position;
		// Parked 1000 units to the right until _ShowModal slides it in.
		modalTargetPos.x += 1000;
		modal.position = modalTargetPos;
	}

	/// <summary>
	/// Restores the yes and no layout that CreateModal builds.
	/// </summary>
	public void SetToTwoButtons() {
		yesBtn.hidden = false;
		yesBtn.positionFromBottomLeft (0.08f, 0.07f);
		noBtn.hidden = false;
		noBtn.positionFromBottomRight (0.08f, 0.07f);
	}

	/// <summary>
	/// Single-button layout: the no button is hidden and the yes button moves to a centre-relative
	/// position.
	/// </summary>
	public void SetToOneButton() {
		yesBtn.hidden = false;
		yesBtn.positionFromCenter(0.28f, 0);
		noBtn.hidden = true;
	}
	
	/// <summary>
	/// Stops the photo tweens, so no pending tween or completion handler keeps acting on a
	/// destroyed transform.
	/// </summary>
	void OnDestroy() {
		for (int i = 0; i < photos.Length; i++) {
			if (photos[i] != null) {
				Go.killAllTweensWithTarget (photos[i]);
			}
		}
	}
}
