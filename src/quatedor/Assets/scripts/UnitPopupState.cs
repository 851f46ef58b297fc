/*
 * Introduces a new unit in a popup over the game. The constructor clears the special-weapon
 * buttons, stores the text and unit type, and marks the popup as done in PlayerInfo. Enter
 * switches to the tutorial camera and swaps the game's sprite managers for the tutorial ones. It
 * moves the background onto the tutorial layer, slides the text in from the left, and spawns a
 * double-size unit, or a group of three, that fades in. Execute keeps the unit animating in place
 * without firing and returns to the game on a tap after 1.5 s or on Y. Exit fades everything out
 * and restores all of this once the text has slid away.
 */
using UnityEngine;

public class UnitPopupState : FSMState<StateManager> {
	/// <summary>
	/// A tap is accepted after 1.5 s, and the prompt starts fading in at 2.5 s.
	/// </summary>
	private float timeToTap = 1.5f;
	private float timeToContinueText = 3f;

	public UnitNameEnum unitName;
	public BaseUnit unit;
	public string text;

	private TextMesh continueText;
	private GameObject background;
	private UnitSpawner unitSpawner;

	private static Color transparent = new Color(1f, 1f, 1f, 0f);

	public UnitPopupState(UnitNameEnum unit, string text) {
		foreach(ButtonToSwipe btn in Bunker.GetInstance().specialWeapons) {
			btn.Clear();
		}
		this.text = text;
		unitName = unit;
		// The popup is recorded as done when it is built, before it is shown.
		PlayerInfo.SetPopupDone(unit.ToString(), true);
	}

	public int Type() {
		return StateManager.UNITPOPUP;
	}

	public void Enter(StateManager manager) {
		Cameras.Main.enabled = false;
		Cameras.Tutorial.enabled = true;
		continueText = TutorialObjects.ContinueText;
		continueText.renderer.material.color = new Color(1f, 1f, 1f, 0f);
		continueText.text = TextManager.Get("Tap to continue");
		TutorialObjects.NoisePlane.renderer.enabled = false;
		TutorialObjects.TutorialText.renderer.enabled = false;

		UnitFactory.UnitsSM.gameObject.SetActiveRecursively(false);
		UnitFactory.BunkerSM.gameObject.SetActiveRecursively(false);

		TutorialObjects.UnitsSM.gameObject.SetActiveRecursively(true);
		TutorialObjects.BunkerSM.gameObject.SetActiveRecursively(true);
		// This +20 z shift is undone by the -20 in Exit's callback; the two must stay paired.
		TutorialObjects.BunkerSM.transform.Translate(new Vector3(0, 0, 20));

		TutorialObjects.Vignette.SetSize(ScreenInfo.Width, ScreenInfo.Height);
		TutorialObjects.Vignette.setAlpha(0f);
		TutorialObjects.Vignette.alphaTo(0.5f, 1f);
		background = GameManager.Background;
		// Puts the background on the tutorial layer so the tutorial camera draws it; Exit sets it
		// back to LAYER_NORMAL.
		background.layer = BaseTutorial.LAYER_TUTORIAL;
		unitSpawner = new UnitSpawner(Cameras.Tutorial.transform, false);

		TutorialObjects.Smash.Hide(false);
		TutorialObjects.Smash.setAlpha(0f);
		TutorialObjects.Smash.alphaTo(0.5f, 0.75f);

		TutorialObjects.UnitPopupText.renderer.enabled = true;
		TutorialObjects.UnitPopupText.text = text.BreakText(25);

		Vector3 pos = TutorialObjects.UnitPopupText.transform.position;
		// The text starts one screen width to the left and slides to x = 0 over 0.5 s.
		pos.x = -ScreenInfo.Width;
		TutorialObjects.UnitPopupText.transform.position = pos;
		pos.x = 0;
		TutorialObjects.UnitPopupText.positionTo(0.5f, pos)
			.setOnCompleteHandler(delegate(AbstractTween tween) {
			});

		// UNIT_SIZE_FACTOR is a static setting, raised to 2 only around this spawn so later spawns
		// are normal size; the reset must follow the spawn.
		UnitFactory.UNIT_SIZE_FACTOR = 2f;
		// Spawned at 15% of the screen height with a group count of 3.
		unit = SpawnUnit(unitName, new Vector3(0f, ScreenInfo.Height * 0.15f, UnitSpawner.UNIT_Z), 3);
		unit.SetActive(true);
		// A zero move vector keeps the unit in place, while Execute sets isMoving each frame.
		unit.SetMoveVector(Vector3.zero);
		UnitFactory.UNIT_SIZE_FACTOR = 1f;
		// A single unit fades its own sprite; a group with no sprite of its own fades each
		// member's sprite.
		if(unit.sprite != null) {
			if(unit.sprite.HasAnim("Move")) {
				unit.sprite.DoAnim("Move");
			}
			unit.sprite.setAlpha(0f);
			unit.sprite.alphaTo(0.5f, 1f);
		} else if(unit.isGroup) {
			UnitGroup g = unit as UnitGroup;
			foreach(BaseUnit u in g.members) {
				if(u.sprite.HasAnim("Move")) {
					u.sprite.DoAnim("Move");
				}
				u.sprite.setAlpha(0f);
				u.sprite.alphaTo(0.5f, 1f);
			}
		}
	}
	
	public void Execute(StateManager manager) {
		// Spins the smash graphic 1 degree per frame, so its speed follows the frame rate.
		TutorialObjects.Smash.transform.Rotate(0f, 0f, 1f);
		
		unit.activity.isMoving = true;
		// Pushing the shot timer back to 99 every frame keeps the unit from firing.
		unit.activity.nextShotIn = 99f;
		timeToTap -= Time.deltaTime;
		timeToContinueText -= Time.deltaTime;
		if(Input.GetMouseButtonUp(0) && timeToTap <= 0f) {
			StateManager.ChangeState(GameManager.GetInstance());
		}
		if(timeToContinueText <= 0.5f && continueText.alpha() == 0f) {
			continueText.alphaTo(0.5f, 1f, EaseType.BackOut);
		}
		
		if(Input.GetKeyDown(KeyCode.Y)) {
			StateManager.ChangeState(GameManager.GetInstance());
		}
	}
	
	/// <summary>
	/// The spawner uses the tutorial's unit sprite manager, and every object of the unit and each
	/// group member moves to the tutorial layer so only the tutorial camera renders them.
	/// </summary>
	public BaseUnit SpawnUnit(UnitNameEnum type, Vector3 position, int groupCount) {
		BaseUnit unit = unitSpawner.SpawnUnit(type, null, position, groupCount, 0f, TutorialObjects.UnitsSM, true);

		unit.gameObject.SetLayerRecursively(BaseTutorial.LAYER_TUTORIAL);
		if(unit.isGroup) {
			UnitGroup group = unit as UnitGroup;
			for(int i = 0; i < group.members.Count; i++) {
				group.members[i].gameObject.SetLayerRecursively(BaseTutorial.LAYER_TUTORIAL);
			}
		}

		return unit;
	}
	
	/// <summary>
	/// Removes each sprite from its manager, including group members' sprites, then deactivates the
	/// unit.
	/// </summary>
	public void DestroyUnit(BaseUnit unit) {
		if(unit.sprite != null) {
			unit.sprite.manager.RemoveSprite(unit.sprite);
		}
		if(unit.isGroup) {
			UnitGroup group = unit as UnitGroup;
			for(int i = 0; i < group.members.Count; i++) {
				if(group.members[i].sprite != null) {
					group.members[i].sprite.manager.RemoveSprite(group.members[i].sprite);
				}
			}
		}
		unit.SetActive(false);
	}
	
	public void Exit(StateManager manager) {
		TutorialObjects.Vignette.alphaTo(0.5f, 0f);
		TutorialObjects.Smash.alphaTo(0.5f, 0f);
		if(unit.sprite != null) {
			unit.sprite.alphaTo(0.5f, 0f);
		} else if(unit.isGroup) {
			UnitGroup g = unit as UnitGroup;
			foreach(BaseUnit u in g.members) {
				u.sprite.alphaTo(0.5f, 0f);
			}
		}
		Vector3 pos = TutorialObjects.UnitPopupText.transform.position;
		pos.x = -ScreenInfo.Width;
		TutorialObjects.UnitPopupText.positionTo(0.5f, pos)
			.setOnCompleteHandler(delegate(AbstractTween tween) {
				// Cleanup waits for the 0.5 s text slide, which also covers the 0.5 s fade-outs
				// started above.
				DestroyUnit(unit);
				TutorialObjects.BunkerSM.transform.Translate(new Vector3(0, 0, -20));
				UnitFactory.UnitsSM.gameObject.SetActiveRecursively(true);
				UnitFactory.BunkerSM.gameObject.SetActiveRecursively(true);

				TutorialObjects.UnitsSM.gameObject.SetActiveRecursively(false);
				TutorialObjects.BunkerSM.gameObject.SetActiveRecursively(false);
				background.layer = BaseTutorial.LAYER_NORMAL;
				Cameras.Main.enabled = true;
				Cameras.Tutorial.enabled = false;
		});
	}
}
