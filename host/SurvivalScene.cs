// The Survival scene: the three survival maps, each showing a mission location's photo, with its best score.
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// Builds the Survival scene with the same layout as LevelSelect, but with three map photos and
	/// a best-score display instead of stars, phase and lock.
	/// </summary>
	static void Survival()
	{
		MainCamera();
		UIToolkit toolkit = UIRoot("TextToolkit");
		Add<SurvivalInputManager>("SurvivalInputManager");
		SurvivalManager m = Add<SurvivalManager>("SurvivalManager");
		m.textToolkit = toolkit;
		m.background = Obj("Background", new Vector3(0, 0, 900)).transform;
		m.photosHolder = Obj("Photos", new Vector3(0, 150, 0)).transform;
		m.photos = Enumerable.Range(0, 3).Select(i => Sprite("Photo" + (i + 1), m.photosHolder, Vector3.zero, 400, 300).transform).ToArray();
		// One material per location photo, named like the LevelSelect photos Photo1 onward, though
		// only three photo sprites exist.
		m.photoMaterials = Enumerable.Range(0, LevelInfo.LevelCount - 3).Select(i => new Material { name = "Photo" + (i + 1) }).ToArray();
		m.captionText = Text("CaptionText", null, new Vector3(0, 360, 0), "");
		m.levelText = Text("LevelText", null, new Vector3(0, -120, 0), "");
		m.scoreCaptionText = Text("ScoreCaption", null, new Vector3(80, -40, 0), "");
		// The best score is written to the field named dayzText.
		m.dayzText = Text("BestScore", null, new Vector3(220, -40, 0), "");
		// Same row offset as LevelSelect: y -400 minus a tenth of the screen height.
		m.bottomButtons = Obj("BottomButtons", new Vector3(0, -400 - Screen.height * 0.1f, 0)).transform;
		m.btnFight = Button("ButtonFight", m.bottomButtons, Vector3.zero, 240, 90, Anim("en", 1));
		// Unlike LevelSelect, there is no reset button and the locked sprite has no animation.
		m.btnLocked = Sprite("ButtonLocked", m.bottomButtons, Vector3.zero, 240, 90).GetComponent<PackedSprite>();
		m.btnScore = Sprite("ButtonScore", m.bottomButtons, Vector3.zero, 240, 90).GetComponent<PackedSprite>();
		m.btnNext = Button("ButtonNext", null, new Vector3(250, 150, 0), 80, 120);
		m.btnPrev = Button("ButtonPrev", null, new Vector3(-250, 150, 0), 80, 120);
		m.btnExit = Button("ButtonExit", null, new Vector3(-250, 430, 0), 120, 70);
		m.btnExit.gameObject.AddComponent<LoadSceneButton>().scene = "MainMenu";
	}
}
