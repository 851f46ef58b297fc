/*
 * Drives one shared level popup. Awake registers the first instance, and the static Show,
 * PrepareForLevel and Hide all act on it, so they need Awake to have run. Show fills the popup and
 * slides it in to x 0. Hide slides it back to x 1000 and then deactivates it. Level-select input
 * stays locked during each 0.35 second tween.
 */
using UnityEngine;

public class RepeatManager : MonoBehaviour {
	public DayItem[] dayItems;
	public PackedSprite[] levelStars;
	public TextMesh levelText;
	
	static RepeatManager instance;
	bool firstRun = false;
	
	// Use this for initialization
	void Awake () {
		// Only the first instance becomes the shared one. Later copies keep firstRun false and
		// skip the setup in Start.
		if (instance == null) {
			instance = this;
			firstRun = true;
		}
	}
	
	// Use this for initialization
	void Start () {
		if (firstRun) {
			// A popup parked off screen at x 1000 or more is widened once by the screen width
			// factor and stays inactive until Show.
			if (transform.position.x >= 1000) {
				Vector3 scale = transform.localScale;
				scale.x *= ScreenInfo.WidthFactorNoStretch;
				transform.localScale = scale;
				gameObject.SetActive(false);
				firstRun = false;
			}
		}
		
		// The background texture path ends with the current language value, so each language loads
		// its own image.
		renderer.material.mainTexture = Resources.Load<Texture2D>("RepeatPopup/popup_bkg_full_" + TextManager.language);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static void PrepareForLevel(int level) {
		for (int i = 0; i < instance.dayItems.Length; i++) {
			instance.dayItems[i].SetLevelDay(level, i);
		}
		
		int starCount = PlayerInfo.GetStarCountForLevel(level);
		for (int i = 0; i < instance.levelStars.Length; i++) {
			// Stars at index starCount and above are hidden. With 2 stars earned, stars 0 and 1
			// show and the rest hide.
			instance.levelStars[i].Hide(i >= starCount);
		}
		instance.levelText.text = LevelInfo.Get(level).Name();
	}
	
	public static void Show(int level) {
		instance.gameObject.SetActive(true);
		
		PrepareForLevel(level);
		
		// Input is unlocked only when the slide-in tween completes.
		LevelSelectManager.InputLocked = true;
		Go.to(instance.transform, 0.35f, new TweenConfig().position(new Vector3(0, 0, 200), false)
			.setEaseType(EaseType.SineOut)
			.onComplete((tween) => {
				LevelSelectManager.InputLocked  = false;
			}));
	}
	
	public static void Hide() {
		LevelSelectManager.InputLocked = true;
		Go.to(instance.transform, 0.35f, new TweenConfig().position(new Vector3(1000, 0, 200), false)
			.setEaseType(EaseType.SineOut)
			.onComplete((tween) => {
				LevelSelectManager.InputLocked  = false;
				// Deactivating only after the slide-out ends keeps the popup visible while it
				// moves.
				instance.gameObject.SetActive(false);
			}));
	}
}
