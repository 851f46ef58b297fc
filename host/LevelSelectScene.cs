// The LevelSelect scene: the locations' photos, briefing, phase, stars and lock, the fight, next, previous and
// exit buttons, and the repeat popup with a day item for each phase.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the LevelSelect scene by filling the manager's fields with freshly made objects;
	/// Register maps the name "LevelSelect" to this method.
	/// </summary>
	static void LevelSelect()
	{
		MainCamera();
		UIToolkit toolkit = UIRoot("TextToolkit");
		Add<LevelSelectInputManager>("LevelSelectInputManager");
		LevelSelectManager m = Add<LevelSelectManager>("LevelSelectManager");
		m.textToolkit = toolkit;
		m.background = Obj("Background", new Vector3(0, 0, 900)).transform;
		m.photosHolder = Obj("Photos", new Vector3(0, 150, 0)).transform;
		// Makes one photo sprite for each of LevelInfo.LevelCount - 3 locations, named Photo1,
		// Photo2 and so on, all at the holder's origin; with a LevelCount of 15 that gives Photo1
		// to Photo12.
		m.photos = Enumerable.Range(0, LevelInfo.LevelCount - 3)
			.Select(i => Sprite("Photo" + (i + 1), m.photosHolder, Vector3.zero, 400, 300).transform).ToArray();
		m.captionText = Text("CaptionText", null, new Vector3(0, 360, 0), "");
		m.levelText = Text("LevelText", null, new Vector3(0, -120, 0), "");
		// Sits at the same position as levelText.
		m.unlockText = Text("UnlockText", null, new Vector3(0, -120, 0), "");
		m.dayzText = Text("PhaseText", null, new Vector3(200, -40, 0), "");
		m.stars = Stars(null, new Vector3(-60, -40, 0));
		// At z -10 the lock and its question marks are nearer the camera than the photos at z 0.
		m.locked = Sprite("Locked", null, new Vector3(0, 150, -10), 200, 200).GetComponent<PackedSprite>();
		m.lockedQuestionMarks = Sprite("QuestionMarks", null, new Vector3(0, 150, -10), 100, 100).GetComponent<PackedSprite>();
		// The button row is pushed down by a tenth of the screen height: for a height of 960 it
		// sits at y -496.
		m.bottomButtons = Obj("BottomButtons", new Vector3(0, -400 - Screen.height * 0.1f, 0)).transform;
		// Fight, reset, locked and score all sit at the row's origin, so they share one spot.
		m.btnFight = Button("ButtonFight", m.bottomButtons, Vector3.zero, 240, 90, Anim("en", 1));
		m.btnReset = Button("ButtonReset", m.bottomButtons, Vector3.zero, 240, 90, Anim("en", 1));
		m.btnLocked = Sprite("ButtonLocked", m.bottomButtons, Vector3.zero, 240, 90, Anim("en", 1)).GetComponent<PackedSprite>();
		m.btnScore = Sprite("ButtonScore", m.bottomButtons, Vector3.zero, 240, 90).GetComponent<PackedSprite>();
		// Placed behind the phase text at the same x and y, one step deeper in z.
		m.phaseBg = Sprite("PhaseBg", null, new Vector3(200, -40, 10), 120, 50, Anim("en", 1)).GetComponent<PackedSprite>();
		m.btnNext = Button("ButtonNext", null, new Vector3(250, 150, 0), 80, 120);
		m.btnPrev = Button("ButtonPrev", null, new Vector3(-250, 150, 0), 80, 120);
		m.btnExit = Button("ButtonExit", null, new Vector3(-250, 430, 0), 120, 70);
		m.btnExit.gameObject.AddComponent<LoadSceneButton>().scene = "MainMenu";

		// The popup starts at x 1000, away from the centred layout, and its children use z -1 to
		// draw in front of it.
		m.repeatBg = Obj("RepeatPopup", new Vector3(1000, 0, 200));
		m.repeatBg.AddComponent<MeshRenderer>();
		RepeatManager repeat = m.repeatBg.AddComponent<RepeatManager>();
		repeat.levelText = Text("RepeatLevelText", m.repeatBg.transform, new Vector3(0, 250, -1), "");
		repeat.levelStars = Stars(m.repeatBg.transform, new Vector3(-60, 200, -1));
		// Four day items stacked 90 apart, at y 100, 10, -80 and -170.
		repeat.dayItems = Enumerable.Range(0, 4).Select(i =>
		{
			DayItem day = Button("DayItem" + (i + 1), m.repeatBg.transform, new Vector3(0, 100 - 90 * i, -1), 300, 80).gameObject.AddComponent<DayItem>();
			day.sprite = day.GetComponent<PackedSprite>();
			day.text = Text("Text", day.transform, new Vector3(-100, 0, -1), "");
			day.stars = Stars(day.transform, new Vector3(0, 0, -1));
			return day;
		}).ToArray();
		// Gets no script of its own; its tag and collider let taps find it.
		Button("RepeatBackButton", m.repeatBg.transform, new Vector3(0, -300, -1), 200, 70);
	}

	/// <summary>A sprite tagged "Button" with a collider of its size.</summary>
	static PackedSprite Button(string name, Transform parent, Vector3 pos, float w, float h, params UVAnimation[] anims)
	{
		// Sprite passes the animations through, then Tagged adds the "Button" tag and a box
		// collider w by h and 10 deep.
		return Tagged(Sprite(name, parent, pos, w, h, anims), "Button", w, h).GetComponent<PackedSprite>();
	}
}
