/*
 * Shows a tutorial overlay over the game. The constructor clears the special-weapon buttons and
 * picks a tutorial by id. Enter switches to the tutorial camera, fades in the noise and vignette,
 * and drops the tutorial text from the top of the screen, starting the tutorial only when the text
 * arrives. Execute updates the tutorial, lets a tap or Y return to the game after a delay, fades
 * in a "Tap to continue" prompt and jitters the noise texture. Exit reverses the intro and, once
 * the text has left, ends the tutorial, restores the cameras and returns to the game.
 */
using UnityEngine;

public class TutorialState : FSMState<StateManager> {
	/// <summary>
	/// Countdowns: a tap is accepted after 3 s, and the prompt starts fading in at 4 s, when 4.5
	/// minus elapsed time drops to 0.5.
	/// </summary>
	private float timeToTap = 3f;
	private float timeToContinueText = 4.5f;
	
	private TextMesh continueText;
	private BaseTutorial current;
	private Material noise;
	
	private static Color transparent = new Color(1f, 1f, 1f, 0f);
	private static Color noiseColor = new Color(0xbe / 255.0f, 0x9e / 255.0f, 0x5a / 255.0f, 0.3137255f);
	
	public TutorialState(string id) {
		foreach(ButtonToSwipe btn in Bunker.GetInstance().specialWeapons) {
			btn.Clear();
		}
		switch(id) {
		case "targeting":
			current = new TargetingTutorial();
			break;
		case "medal":
			current = new MedalTutorial();
			break;
		case "multitargeting":
			current = new MultiTargetingTutorial();
			break;
		case "grenade":
			current = new GrenadeTutorial();
			break;
		case "artillery":
			current = new ArtilleryTutorial();
			break;
		}
	}
	
	public int Type() {
		return StateManager.TUTORIAL;
	}
	
	public void Enter(StateManager manager) {
		Cameras.Main.enabled = false;
		Cameras.Tutorial.enabled = true;
		continueText = TutorialObjects.ContinueText;
		continueText.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		continueText.text = TextManager.Get("Tap to continue");
		TutorialObjects.NoisePlane.renderer.enabled = true;
		noise = TutorialObjects.NoisePlane.renderer.material;
		noise.SetColor("_Color", transparent);
		noise.colorTo(0.5f, noiseColor, MaterialColorType._TintColor);
		TutorialObjects.UnitPopupText.renderer.enabled = false;
		TutorialObjects.Smash.Hide(true);
		
		TutorialObjects.Vignette.SetSize(ScreenInfo.Width, ScreenInfo.Height);
		TutorialObjects.Vignette.setAlpha(0f);
		TutorialObjects.Vignette.alphaTo(0.5f, 1f);
		TutorialObjects.TutorialText.renderer.enabled = true;
		
		
		Vector3 finalPos = TutorialObjects.TutorialText.transform.position;
		finalPos.y = ScreenInfo.Height;
		TutorialObjects.TutorialText.transform.position = finalPos;
		// The text starts at the top edge and slides to 0.4375 of the screen height, for example
		// 210 on a 480-high screen.
		finalPos.y = ScreenInfo.Height * 0.4375f;
		TutorialObjects.TutorialText.positionTo(0.5f, finalPos)
			.setOnCompleteHandler(delegate(AbstractTween tween) {
			// Starting only here keeps the started check in Execute from updating the tutorial
			// during the slide.
			current.Start();
		});
	}
	
	public void Execute(StateManager manager) {
		if(current.started) {
			current.Update();
		}
		
		timeToTap -= Time.deltaTime;
		timeToContinueText -= Time.deltaTime;
		if(Input.GetMouseButtonUp(0) && timeToTap <= 0f) {
			StateManager.ChangeState(GameManager.GetInstance());
		}
		
		// The alpha-zero check lets the fade-in start only once, since alpha rises once it begins.
		if(timeToContinueText <= 0.5f && continueText.alpha() == 0f) {
			continueText.alphaTo(0.5f, 1f, EaseType.BackOut);
		}
		
		if(Input.GetKeyDown(KeyCode.Y)) {
			StateManager.ChangeState(GameManager.GetInstance());
		}
		
		UpdateNoise();
	}
	
	private Vector2 noiseOffset = new Vector2();
	public void UpdateNoise() {
		// A new random texture offset each frame makes the noise flicker.
		noiseOffset.Set(Random.value, Random.value);
		noise.mainTextureOffset = noiseOffset;
	}
	
	public void Exit(StateManager manager) {
		noise.colorTo(0.5f, transparent, MaterialColorType._TintColor);
		TutorialObjects.Vignette.alphaTo(0.5f, 0f);
		Vector3 finalPos = TutorialObjects.TutorialText.transform.position;
		finalPos.y = ScreenInfo.Height;
		// The tutorial ends, the cameras are restored and the state changes only after the 0.5 s
		// slide-out completes.
		TutorialObjects.TutorialText.positionTo(0.5f, finalPos)
			.setOnCompleteHandler(delegate(AbstractTween tween) {
			current.Exit();
			Cameras.Main.enabled = true;
			Cameras.Tutorial.enabled = false;
			StateManager.ChangeState(GameManager.GetInstance());
		});
	}
}
