/*
 * Runs a level-picking screen built around a stack of photo cards, where photo index i stands for
 * level slot LevelInfo.LevelCount - 3 + i. Start scales the UI for screen width, builds the fade
 * overlay and the modal, scatters the photos, gives each photo a distinct random level and shows
 * slot 0. Next and previous animate the top or bottom card away, call SetLevel to reorder the
 * stack and refresh the text, then bring the card back. The inputLocked flag is shared by Update,
 * the click handlers and the tween callbacks, and static wrappers forward to the single instance
 * set in Awake.
 */
using UnityEngine;

public class SurvivalManager : MonoBehaviour {

	/// <summary>
	/// Each channel is a 0–255 value divided by 255 to give Unity's 0–1 range; blackColor is what
	/// Start gives the briefing text.
	/// </summary>
	public static  Color redColor 	= new Color(162f/255f, 	0f/255f, 		1f/255f,1);
	public static  Color greenColor = new Color(0f/255f, 	162f/255f, 		1f/255f,1);
	public static  Color blackColor = new Color(35f/255f, 	35f/255f, 		35f/255f,1);

	public TextMesh levelText;
	public Transform background;
	public TextMesh captionText;
	
	public Transform 	photosHolder;
	/// <summary>
	/// Photo i shows level slot LevelCount - 3 + i; RandomizeLevels picks its material from
	/// photoMaterials by the id that LevelInfo.GetLevelId returns.
	/// </summary>
	public Transform[]  photos;
	public Material[]	photoMaterials;
	public Transform	topPhoto;
	public Transform	bottomPhoto;
	
	public Transform bottomButtons;
	public PackedSprite btnFight;
	public PackedSprite btnLocked;
	public PackedSprite btnScore;
	
	public PackedSprite btnNext;
	public PackedSprite btnPrev;
	public PackedSprite btnExit;

	public UIToolkit textToolkit;

	/// <summary>
	/// Both indices are written only by SetTopPhoto: the top is the current slot's photo and the
	/// bottom is the one placed last in the depth order.
	/// </summary>
	public int topPhotoInd		= 0;	
	public int bottomPhotoInd	= 0;	

	/// <summary>
	/// Set while intro delays, tweens or the modal are running; Update and every click handler
	/// return early while it is true.
	/// </summary>
	public bool inputLocked = false;	
	public TextMesh dayzText;
	public TextMesh scoreCaptionText;

	public UISprite modal;
	public UIButton fade;
	
	public UITextInstance modalText;
	public UITextInstance yesText;
	public UITextInstance noText;
	
	protected UIFadingButton noBtn;
	protected UIFadingButton yesBtn;

	//	this is the name of the object that's asking the question, so we can do different things depending on what was clicked
	protected string modalSender;

	/// <summary>
	/// SetTopPhoto puts the photo i steps after the top at z = zIndexStart + i * zIndexOffset, so
	/// the top card gets 500 and the next 520.
	/// </summary>
	protected float zIndexStart = 500;
	protected float zIndexOffset = 20;
	/// <summary>
	/// Seconds that Update counts down before it first releases the input lock.
	/// </summary>
	protected float blockInputTime = 0.5f;
	
	protected UIText text;

	/// <summary>
	/// Assigned in Awake, so the static wrappers work as soon as any other script's Start runs.
	/// </summary>
	static SurvivalManager instance;

	protected Level[] levels;
	
	void Awake()
	{
		instance = this;

		LoadingManager.Reset();
		inputLocked = true;
	}

	void Start () 
	{

		LoadingManager.Reset();

		ScreenInfo.FixUIToolkitCamera(UI.UICamera);
		
		Application.targetFrameRate = 60;

		GameMusic.volumeTo(1f, 1f);

		blockInputTime	= 0.5f;
		inputLocked 	= true;

		// Widens objects by ScreenInfo.WidthFactor; the background and caption get only their
		// scale changed, and the rest also get their x positions stretched.
		FixObject(background, true, false);
		for(int i = 0; i < photos.Length; i++)
			FixObject(photos[i], true, true);

		FixObject(levelText.transform, 	true, 	true);
		FixObject(captionText.transform, true, 	false);

		FixObject(btnExit.transform, 	true, 	true);
		FixObject(btnPrev.transform, 	true, 	true);
		FixObject(btnNext.transform, 	true, 	true);

		// Must exist before CreateModal, which adds its text instances to this UIText.
		text = new UIText(textToolkit, "impacto", "impacto.png");

		scoreCaptionText.renderer.material.color = Color.white;
		dayzText.renderer.material.color = LevelSelectManager.redColor;
		levelText.renderer.material.color = blackColor;

		CreateFade();

		CreateModal();
		
		// The random x and y offsets stay, but SetTopPhoto overwrites each z when SetLevel runs
		// below.
		PreparePhotos();

		// The screen always opens on the first of the last three level slots, which is photo index
		// 0.
		PlayerInfo.CurrentLevel = LevelInfo.LevelCount - 3;
		LevelInfo.SetCurrentLevel(PlayerInfo.CurrentLevel);

		GenerateNewLevel();

		// Assigns the photo materials and the slots' background levels before the first slot is
		// shown.
		RandomizeLevels();
		
		SetLevel(PlayerInfo.CurrentLevel);



		// Rotates the top photo around the holder by minus its own z angle, so it ends upright
		// while the other cards keep their random tilt.
		topPhoto.RotateAround(photosHolder.position, Vector3.forward, -topPhoto.rotation.eulerAngles.z);
		
		ShowBottomButtons();

		PlayerInfo.SetScoreToGameCenter( PlayerInfo.SurvivalBest("SURVIVAL_1"), LevelInfo.GetLeaderBoardId("SURVIVAL_1"));
		PlayerInfo.SetScoreToGameCenter( PlayerInfo.SurvivalBest("SURVIVAL_2"), LevelInfo.GetLeaderBoardId("SURVIVAL_2"));
		PlayerInfo.SetScoreToGameCenter( PlayerInfo.SurvivalBest("SURVIVAL_3"), LevelInfo.GetLeaderBoardId("SURVIVAL_3"));
		
		scoreCaptionText.text = TextManager.Get("Best score") + ":";
		
		btnFight.DoAnim(TextManager.language);
		
	}

	/// <summary>
	/// Stretches x scale and/or x position by WidthFactor. The exit button, matched by name, is not
	/// rescaled; it is instead pushed outward by half the growth of its width. For example, width
	/// 100 with scale 1 and factor 1.2 gives offs = (120 - 100) / 2 = 10, so x = -50 moves to -60.
	/// </summary>
	public void FixObject(Transform obj, bool scale, bool position)
	{
		var scl 	= obj.transform.localScale;
		scl.x 		*= ScreenInfo.WidthFactor;
		
		if (scale) {
			if (obj.name == btnExit.name) {
				scl 		= obj.localScale;
				var scl_x   = scl.x * ScreenInfo.WidthFactor;
				var orig_w	= obj.GetComponent<PackedSprite>().width;
				
				var offs = orig_w * scl_x - orig_w;

				offs /= 2f;

				scl 		= obj.position;
				if (scl.x < 0) {
					scl.x -= offs;	
				} else {
					scl.x += offs;	
				}
				
				obj.position 	= scl;
			} else {
 		   		obj.transform.localScale 	= scl;
			}
		}
		
		// The stretched position is always computed but only written when position is true.
		var pos 	= obj.transform.position;
		pos.x 		*= ScreenInfo.WidthFactor;
		
		if (position) {
			obj.transform.position 		= pos;
		}
	}
	
	/// <summary>
	/// While blockInputTime is non-negative it counts down and holds the lock. On the frame it
	/// drops below zero the lock is cleared once, and after that this block is skipped, so later
	/// locks come only from other code.
	/// </summary>
	void Update()
	{
		if (blockInputTime >= 0f) {
			blockInputTime -= Time.deltaTime;
			
			inputLocked = true;
			
			if (blockInputTime < 0f) 
				inputLocked = false;
		}
		
		if (inputLocked) 
			return;

		// The up arrow works like the fight button and Escape returns to the main menu, both only
		// while input is unlocked.
		if (Input.GetKeyUp(KeyCode.UpArrow)) {
			inputLocked = true;
			EnterLevel();
		} 
		else if (Input.GetKeyUp(KeyCode.Escape)) {
			LoadingManager.LoadScene("MainMenu");
		}
	}

	/// <summary>
	/// A full-screen black sprite that starts fully transparent and hidden until _Fade shows it.
	/// </summary>
	protected void CreateFade()
	{
		fade = UIButton.create(textToolkit, "black_pixel.png", "black_pixel.png", 0,0);
		
		fade.setSize(ScreenInfo.Width, ScreenInfo.Height);
		
		fade.positionCenter();
		
		fade.position = new Vector3(0,0, 10);
		
		fade.color = new Color(0,0,0, 0);
		fade.hidden = true;
	}
	
	/// <summary>
	/// Unhides the overlay first when fading toward a visible alpha. On completion it hides the
	/// overlay again only if the alpha ended at 0, so a fade-out leaves it hidden.
	/// </summary>
	public void _Fade(float duration, float toAlpha)
	{
		if (toAlpha != 0)
			fade.hidden = false;
		
		fade.alphaTo(duration, toAlpha, Easing.Linear.easeIn)
			.onComplete += ()=> 
			{
			fade.hidden		= fade.color.a == 0;
		};
	}
	
	/// <summary>
	/// Each card is turned by a random -10 to 10 degrees around the holder's centre and nudged by
	/// up to ±5 in x and ±7 in y.
	/// </summary>
	public void PreparePhotos()
	{
		for(int i=0; i<photos.Length; i++) {
			float ang 	= Random.Range(-10f,10f);
			photos[i].RotateAround(photosHolder.position, Vector3.forward, ang);
			
			var pos 	= photos[i].position;
			pos.x += Random.Range(-5f, 5f);
			pos.y += Random.Range(-7f, 7f);
			photos[i].position 	= pos;
		}
	}

	/// <summary>
	/// levelNo is an absolute level number; the photo index is levelNo - (LevelCount - 3). With
	/// LevelCount 20, level 18 maps to photo 1. PlayerInfo.CurrentLevel is written last.
	/// </summary>
	public void SetLevel(int levelNo)
	{
		SetText(levelNo);
		SetCaption(levelNo);
		
		SetTopPhoto(levelNo - (LevelInfo.LevelCount - 3));	
		SetBottomButtons(levelNo);

		var id = LevelInfo.Get(levelNo).id;
        dayzText.text = PlayerInfo.SurvivalBest(id).ToString();

		PlayerInfo.CurrentLevel = levelNo;
	}

	public void SetCaption(int levelNo)
	{
		var mission = LevelInfo.Get(levelNo);

		captionText.text = mission.Name();
	}

	public void SetText(int levelNo)
	{
		var mission = LevelInfo.Get(levelNo);
		
		var briefing = mission.Briefing();

		// The same line-breaking helper that _ShowModal uses with its lineLength argument.
		levelText.text 		= Func.BreakText(briefing, 43);

	}
	
	/// <summary>
	/// Indices outside the photos array are ignored. Otherwise it walks the photos cyclically from
	/// ind and gives each a deeper z. With three photos and ind 1, photo 1 gets 500, photo 2 gets
	/// 520, photo 0 gets 540, and photo 0 becomes the bottom.
	/// </summary>
	public void SetTopPhoto(int ind)
	{
		if (ind<0 || ind >= photos.Length) {
			return;
		}

		for(int i=0; i<photos.Length; i++) 
		{
			var curInd 		= (ind+i)%photos.Length;
			var zIndex		= photos[curInd].position;
			zIndex.z 		= zIndexStart + i*zIndexOffset;
			photos[curInd].position = zIndex;
			
			if (i == photos.Length-1){
				bottomPhotoInd 	= curInd;
				bottomPhoto		= photos[bottomPhotoInd];
			}
		}

		topPhotoInd		= ind;
		topPhoto 		= photos[ind];
	}

	public static void NextPhoto() { instance._NextPhoto(); }
	/// <summary>
	/// The top card flies to the upper right, enlarged and tilted, while the next card turns
	/// upright. When the card arrives, SetLevel makes the next card the top, which sends the moving
	/// card to the back. It then slides home with its new depth. Input unlocks only when the
	/// caption bounce finishes.
	/// </summary>
	public void _NextPhoto()
	{
		inputLocked = true;

		var movingPhoto	= topPhoto;
		var origPos 	= movingPhoto.position;
		var origScale 	= movingPhoto.localScale;
		var origRot 	= movingPhoto.eulerAngles.z;
		
		var randRot 	= -Random.Range(20f, 50f);
		
		var		txtSrc 	= levelText.renderer.material.color;

		var		captionPos = captionText.transform.position;
		
		//	некст фото вылетает
		
		// fade text
		levelText.renderer.material.colorTo(0.45f, new Color(txtSrc.r, txtSrc.g, txtSrc.b, 0f), MaterialColorType.Color);
		dayzText.alphaTo(0.2f, 0, EaseType.CircOut);
		
		//	hide caption
		Go.to(captionText.transform, 0.35f, new TweenConfig().setDelay(0.1f).position(new Vector3(0, ScreenInfo.Height*0.1f,0), true).scale(new Vector3(12f* ScreenInfo.WidthFactor, 0, 1)) );
		
		//bring next photo up
		var nextInd 	= (topPhotoInd+1)%photos.Length;

		// Converts Unity's 0–360 Euler angle to a signed one, so 350 becomes -10; the relative
		// rotation by -desRot then brings the card to 0.
		var desRot 		= photos[nextInd].rotation.eulerAngles.z;
		if (desRot >= 180f) {
			desRot 		= -(360f - desRot);
		}
		
		Go.to(photos[nextInd], 0.45f, new TweenConfig().setDelay(0.15f).rotation(new Vector3(0,0,-desRot), true).setEaseType(EaseType.CubicIn));
		
		HideBottomButtons();
		
		//bring the top down
		Go.to(movingPhoto, 0.45f,	new TweenConfig()
		            			.scale(new Vector3(origScale.x*1.25f, origScale.y*1.25f, origScale.z))
		                        .position(new Vector3(origPos.x + ScreenInfo.Width * Random.Range(0.4f, 0.6f), origPos.y + ScreenInfo.Height * Random.Range(0.35f, 0.4f), origPos.z))
		                        .rotation(new Vector3(0,0,randRot),true)
		                        .setEaseType(EaseType.CubicInOut))
			.setOnCompleteHandler((AbstractTween tween) => 
		            {
				
				// topPhotoInd has not changed yet because SetLevel runs on the next line; the
				// modulo wraps the last photo back to 0.
				var newInd 	= (topPhotoInd+1)%photos.Length;
				SetLevel(LevelInfo.LevelCount - 3 + newInd);
		
				// show text
				levelText.renderer.material.colorTo(0.25f, new Color(txtSrc.r, txtSrc.g, txtSrc.b, 1), MaterialColorType.Color);
				
				//	set new text & show bottom buttons
				Go.to(captionText.transform, 0.65f, new TweenConfig().setDelay(0.1f).position(captionPos).scale(new Vector3(12f* ScreenInfo.WidthFactor, 12f, 1)).setEaseType(EaseType.BounceIn))
					.setOnCompleteHandler(
					(AbstractTween tween2) => 
					{
						inputLocked = false;
					});
				
				ShowBottomButtons();
				
			// movingPhoto.position.z is read here, after SetLevel has given the card its
			// back-of-stack depth, so the card returns behind the others.
			Go.to(movingPhoto, 0.25f,	new TweenConfig()
				               .scale(origScale)
				               .position(new Vector3(origPos.x, origPos.y, movingPhoto.position.z))
				               .rotation(new Vector3(0,0,-randRot + Random.Range(-10f, 10f)),true)
				               .setEaseType(EaseType.CubicIn))
				.setOnCompleteHandler((AbstractTween tween3) => 
				            {
					dayzText.alphaTo(0.2f, 1, EaseType.CircOut);
				});
				
			});
		
	}

	public static void PrevPhoto() { instance._PrevPhoto(); }
	/// <summary>
	/// Mirrors _NextPhoto: the bottom card flies to the lower left, then SetLevel(bottomPhotoInd)
	/// makes it the top. The card that was on top gets a small random tilt, and the returning card
	/// is turned upright.
	/// </summary>
	public void _PrevPhoto()
	{
		inputLocked = true;
		
		var movingPhoto	= bottomPhoto;
		var origPos 	= movingPhoto.position;
		var origScale 	= movingPhoto.localScale;
		
		var randRot 	= Random.Range(20f, 50f);
		
		var txtSrc 		= levelText.renderer.material.color;
		
		var captionPos 	= captionText.transform.position;
		
		
		//	некст фото вылетает
		
		// fade text
		levelText.renderer.material.colorTo(0.45f, new Color(txtSrc.r, txtSrc.g, txtSrc.b, 0f), MaterialColorType.Color);
		dayzText.alphaTo(0.2f, 0, EaseType.CircOut);
		
		//	hide caption
		Go.to(captionText.transform, 0.35f, new TweenConfig().setDelay(0.1f).position(new Vector3(0, ScreenInfo.Height*0.1f,0), true).scale(new Vector3(12f * ScreenInfo.WidthFactor , 0, 1)) );
		
		HideBottomButtons();
		
		//bring the top down
		Go.to(movingPhoto, 0.45f,	new TweenConfig()  
		                        .scale(new Vector3(origScale.x*1.25f, origScale.y*1.25f, origScale.z))
		                        .position(new Vector3(origPos.x +  ScreenInfo.Width * -Random.Range(0.5f, 0.6f), origPos.y + ScreenInfo.Height * -Random.Range(0.4f, 0.45f), origPos.z))
		                        .rotation(new Vector3(0,0,randRot), true)
		                        .setEaseType(EaseType.CubicInOut))
			.setOnCompleteHandler((AbstractTween tween) => 
		            {
				
				Go.to(topPhoto, 0.20f, new TweenConfig().rotation(new Vector3(0,0,Random.Range(-10f,10f)), true).setDelay(0.20f));
				
				var nextInd = bottomPhotoInd;

				// bottomPhotoInd still holds the value from before this call; SetLevel then
				// recomputes it for the new order.
				SetLevel(LevelInfo.LevelCount - 3 + bottomPhotoInd);
				
				// show text
				levelText.renderer.material.colorTo(0.25f, new Color(txtSrc.r, txtSrc.g, txtSrc.b, 1), MaterialColorType.Color);
				
				//	set new text & show bottom buttons
				Go.to(captionText.transform, 0.65f, new TweenConfig().setDelay(0.1f).position(captionPos).scale(new Vector3(12f* ScreenInfo.WidthFactor, 12f, 1)).setEaseType(EaseType.BounceIn))
					.setOnCompleteHandler(
					(AbstractTween tween2) => 
					{
						inputLocked = false;
					});
				
				ShowBottomButtons();


				// Signed version of the card's current angle, so 340 becomes -20; a relative turn
				// by +20 leaves the card upright.
				float randAngle = movingPhoto.rotation.eulerAngles.z;
				if (randAngle >= 180f) {
					randAngle 	= -(360f - randAngle);
				}
				
				// animate object opposite to current rotation  
				Go.to(movingPhoto, 0.25f,	new TweenConfig()
				               .scale(origScale)
				               .position(new Vector3(origPos.x, origPos.y, movingPhoto.position.z))
				               .rotation(new Vector3(0,0,-randAngle),true)
				               .setEaseType(EaseType.CubicIn))
			 	.setOnCompleteHandler((AbstractTween tween3) => 
				            {
								dayzText.alphaTo(0.2f, 1, EaseType.CircOut);
							});
			});
	}

	/// <summary>
	/// Hides the buttons and score, fades the screen and zooms the top card to the origin at three
	/// times its scale over one second, then loads the Shop scene. Input is not unlocked here.
	/// </summary>
	public void EnterLevel()
	{
		HideBottomButtons();

		scoreCaptionText.setAlpha(0);
		dayzText.setAlpha(0);

		Fading.FadeOut(0.8f);

		GenerateNewLevel();
		Go.to(topPhoto, 1f, new TweenConfig().position(new Vector3(0,0,0)).scale(topPhoto.localScale * 3f).setEaseType(EaseType.CubicOut))
			.setOnCompleteHandler(
			(AbstractTween tween) =>
			{
				LoadingManager.LoadScene("Shop");
			});
	}
	
	/// <summary>
	/// Draws a level for each photo and redraws whenever its id repeats an earlier pick.
	/// LevelInfo.RandomLevelFromAll must be able to return at least photos.Length distinct ids for
	/// the loop to end. Each pick becomes the backgroundLevel of its slot and selects the photo's
	/// material.
	/// </summary>
	public void RandomizeLevels()
	{

		levels = new Level[photos.Length];
		
		for(int i = 0; i < photos.Length; i++)
		{
			Level r;
			
			bool repeat;
			do
			{
				r = LevelInfo.RandomLevelFromAll();
				repeat = false;
				for(int k = 0; k < i; k++)
				{
					if( r.id == levels[k].id )
					{
						repeat = true;
						break;
					}
				}
			} while ( repeat );
			
			levels[i] = r;
			
			// change background level
			LevelInfo.Get(LevelInfo.LevelCount - 3 + i).backgroundLevel = levels[i];
			
			// change the materials
			photos[i].gameObject.renderer.material = photoMaterials[LevelInfo.GetLevelId(levels[i])];
		}
	}
	
	public static void GenerateNewLevel()
	{
	}

	/// <summary>
	/// Both moves are relative, by ±10% of screen height, so show and hide calls must alternate for
	/// the buttons to return to the same place.
	/// </summary>
	public void ShowBottomButtons ()
	{
		Go.to(bottomButtons, 0.25f, new TweenConfig().position(new Vector3(0, ScreenInfo.Height*0.1f,0), true).setEaseType(EaseType.CircIn));
	}
	
	public void HideBottomButtons ()
	{
		Go.to(bottomButtons, 0.25f, new TweenConfig().position(new Vector3(0, -ScreenInfo.Height*0.1f,0), true).setEaseType(EaseType.CircIn));
	}
	
	/// <summary>
	/// Whatever levelNo is, only the fight button is shown.
	/// </summary>
	public void SetBottomButtons (int levelNo) 
	{
		btnFight.Hide(false);
		btnLocked.Hide(true);
		btnScore.Hide(true);	
	}

	public static void ButtonClick(GameObject button) { instance._ButtonClick(button); }
	/// <summary>
	/// Ignored while input is locked. Next, Prev and Fight lock input, tint the button for 0.2 s,
	/// then run their action and tween back to the colour captured before the tint. Other objects
	/// tagged "Button" get their Button component's Clicked. The click sound plays for any unlocked
	/// click.
	/// </summary>
	public void _ButtonClick(GameObject button) 
	{ 
		
		if (inputLocked) return;
		
		switch (button.name) 
		{
		
		case "ButtonNext":
		{
			inputLocked = true;
		
			var source = btnNext.color;
			SMUtils.colorTo(btnNext, 0.2f, new Color(1, 1, 0, 0.6f)).setOnCompleteHandler( tween => { _NextPhoto(); SMUtils.colorTo(btnNext, 0.3f, source); });
		}
		break;
		case "ButtonPrev":
		{
			inputLocked = true;
			
			var source = btnPrev.color;
			SMUtils.colorTo(btnPrev, 0.2f, new Color(1, 1, 0, 0.6f)).setOnCompleteHandler( tween => { _PrevPhoto(); SMUtils.colorTo(btnPrev, 0.3f, source); });
		}
		break;
		case "ButtonFight":
		{
			inputLocked = true;
			
			var source = btnFight.color;
			SMUtils.colorTo(btnFight, 0.2f, new Color(0.2f, 0.2f, 0.2f, 0.6f)).setOnCompleteHandler( tween => { EnterLevel(); SMUtils.colorTo(btnFight, 0.3f, source); });

		}
		break;
		default:
			if (button.tag == "Button") 
			{
				var btn = button.GetComponent<Button>();
				
				if( btn != null )
					btn.Clicked();
			}
		
			break;
		}
		
		SoundManager.PlayClickSound();
	}

	public static void ClickStart(Vector3 pos) { instance._ClickStart(pos); }
	public void _ClickStart(Vector3 pos) 
	{
		if (inputLocked) return;
		
	}
	
	public static void ClickEnd(Vector3 pos) { instance._ClickEnd(pos); }
	/// <summary>
	/// Hit-tests the release point against the next and prev sprites; here the tint tweens back to
	/// white rather than to a captured colour.
	/// </summary>
	public void _ClickEnd(Vector3 pos) 
	{
		
		if (inputLocked) return;
	
		if (btnNext.contains(pos)) 
		{
			inputLocked = true;
			SMUtils.colorTo(btnNext, 0.2f, new Color(1, 1, 0, 0.6f)).setOnCompleteHandler( tween => { _NextPhoto(); SMUtils.colorTo(btnNext, 0.3f, Color.white); });
		}
		else if (btnPrev.contains(pos))
		{
			inputLocked = true;
			SMUtils.colorTo(btnPrev, 0.2f, new Color(1, 1, 0, 0.6f)).setOnCompleteHandler( tween => { _PrevPhoto(); SMUtils.colorTo(btnPrev, 0.3f, Color.white); } );
		}
	}

	/// <summary>
	/// Called by the modal's yes button with the stored sender; only "ButtonInapps" does anything,
	/// and the click sound plays in every case.
	/// </summary>
	public void Clicked(string sender) {
	
		switch (sender) 
		{
		case "ButtonInapps":
			_HideModal();
			LoadingManager.LoadScene("InApps");
			break;
		
		}
		
		SoundManager.PlayClickSound();
	}
	
	/// <summary>
	/// Called by the no button: "ButtonReset" just closes the modal, and "ButtonInapps" closes it
	/// and shows a rewarded ad with "Shop" set as the next action.
	/// </summary>
	public void ClickedNo(string sender) 
	{
		switch (sender) 
		{
			case "ButtonReset":
				_HideModal();
				break;
	
			case "ButtonInapps":
				_HideModal();
				AdsManager.NextAction = "Shop";
				AdsManager.ShowAd(false, "rewardedVideoZone");
				break;
			
		}
		
		SoundManager.PlayClickSound();
	}

	public static void ShowModal(string text, string sender) { instance._ShowModal(text, sender, "YES", "NO"); }
	public static void ShowModal(string text, string sender, string yes, string no) { instance._ShowModal(text, sender, yes, no); }

	/// <summary>
	/// A btnTextScale of 0 means the default of 0.8 times ScreenInfo.FontFactor. It darkens the
	/// screen over 0.3 s, records the sender that the yes and no buttons dispatch on, and slides
	/// the modal from off-screen to 2.5% of the screen width.
	/// </summary>
	public void _ShowModal(string text, string sender, string yes, string no, int lineLength = 28, float btnTextScale = 0) 
	{
		if (btnTextScale == 0)
			btnTextScale = 0.8f * ScreenInfo.FontFactor;
		
		yesText.textScale = noText.textScale = btnTextScale;
		
		_Fade(0.30f, 1f);
		
		modalText.text			= Func.BreakText(text, lineLength);
			
		var modalScale			= modalText.localScale;
		modalScale.x *= ScreenInfo.WidthFactor;
			
		modalText.localScale	= modalScale;
		
		yesText.text			= yes;
		noText.text				= no;
	
		var pos				= modal.position;
		pos.x = 0.025f * ScreenInfo.Width;
		modalSender			= sender;
		modal.positionTo(0.35f, pos, Easing.Exponential.easeOut);
	}
	
	public static void HideModal() { instance._HideModal(); }

	/// <summary>
	/// Fades the overlay out and slides the modal to x = 1000. Clearing modalSender makes further
	/// yes or no taps do nothing, and input unlocks only when the slide completes.
	/// </summary>
	public void _HideModal() 
	{
		_Fade(0.10f, 0);
		
		var pos				= modal.position;
		pos.x = 1000;
				
		modalSender 		= null;
		
		modal.positionTo(0.15f, pos, Easing.Exponential.easeIn).onComplete += ()=> 
			{
          		inputLocked 	= false;
        	};
	}
	
	/// <summary>
	/// Builds a popup 95% of the screen wide and 38% high, sitting on the bottom edge. Its text and
	/// yes/no buttons are parented to it so they move with it. Both buttons act only while
	/// modalSender is set. The last step shifts it 1000 units right, so it starts off-screen until
	/// _ShowModal.
	/// </summary>
	public void CreateModal()
	{
		modal = new UISprite();
		textToolkit.addSprite(modal);

		modal.setSpriteImage("popup_bckgrnd.png");
		modal.setSize(0.95f * ScreenInfo.Width, 0.38f * ScreenInfo.Height);
		modal.zIndex = 8;
 
		modal.positionCenter();
		modal.position = new Vector3 (0.025f* ScreenInfo.Width,-ScreenInfo.Height/2 + modal.height/2, 8);
		
		// configure texts
		modalText = text.addTextInstance("Do you really?", 0,0, 0.62f * ScreenInfo.FontFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		modalText.parentUIObject = modal;
		modalText.positionFromCenter(-0.05f, 0);

		yesBtn = UIFadingButton.create(textToolkit, "green_off.png", "green_on.png", 0, 0, 8, 0.25f);
		yesBtn.setSize (modal.width * 0.29f, modal.height * 0.29f);
		yesBtn.parentUIObject = modal;
		yesBtn.positionFromBottomLeft(0.08f, 0.07f);
		
		yesBtn.onTouchUpInside += (sender)=> 
		{
			if (modalSender != null) this.Clicked(modalSender);
		};
		
		yesText = text.addTextInstance("YES", 0,0, 0.8f * ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		yesText.parentUIObject = yesBtn;
		yesText.positionCenter();

		
		noBtn = UIFadingButton.create(textToolkit, "red_off.png", "red_on.png", 0, 0, 8, 0.25f);
		noBtn.setSize (modal.width * 0.29f, modal.height * 0.29f);
		noBtn.parentUIObject = modal;
		noBtn.positionFromBottomRight(0.08f, 0.07f);

		noBtn.onTouchUpInside += (sender) => {
			if (modalSender != null) this.ClickedNo(modalSender);
		};
		
		noText = text.addTextInstance("NO", 0,0, 0.8f * ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		noText.parentUIObject = noBtn;
		noText.positionCenter();
	

		var pos = modal.position;
		pos.x += 1000;
		modal.position = pos; 
	
	}

	/// <summary>
	/// Restores the yes and no buttons to their bottom-left and bottom-right positions.
	/// </summary>
	public void SetToTwoButtons()
	{
		yesBtn.hidden = false;
		yesBtn.positionFromBottomLeft(0.08f, 0.07f);
		
		noBtn.hidden = false;
		noBtn.positionFromBottomRight(0.08f, 0.07f);
	}
	
	/// <summary>
	/// Hides no and moves yes near the centre of the modal.
	/// </summary>
	public void SetToOneButton()
	{
		yesBtn.hidden 	= false;
		yesBtn.positionFromCenter(0.28f,     0);

		noBtn.hidden 	= true;
	}
	
	/// <summary>
	/// Stops any tweens still running on photos that exist.
	/// </summary>
	void OnDestroy()
	{
		for(int i=0; i<photos.Length; i++) {
			if (photos[i] != null)
				Go.killAllTweensWithTarget(photos[i]);
		}
	}
	
	/// <summary>
	/// Lets other scripts check the lock through the single instance.
	/// </summary>
	public static bool InputLocked { get { return instance.inputLocked; } }
	
}
