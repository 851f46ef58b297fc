/*
 * Exposes the pause menu's text meshes through static getters and builds, in Start, a yes/no modal
 * on the text toolkit. ShowModal records a sender name and slides the modal in; a button tap hides
 * it and hands the sender and the choice to Clicked, which restarts, goes to the main menu or
 * gives input back to the pause menu.
 */
using UnityEngine;

/// <summary>
/// The pause menu's objects in the game scene, and the confirm modal that pause and game over show.
/// </summary>
public class PauseObjects : MonoBehaviour {
	public TextMesh resume;
	public TextMesh restart;
	public TextMesh exit;
	public TextMesh levelDay;
	public TextMesh newRecord;
	public PackedSprite soundButton;
	public UIToolkit textToolkit;

	protected UISprite modal;
	protected UITextInstance modalText, yesText, noText;
	protected UIFadingButton yesBtn, noBtn;
	/// <summary>
	/// Null while no question is open; the buttons ignore taps then.
	/// </summary>
	protected string modalSender;

	private static PauseObjects _instance;

	void Awake() {
		_instance = this;
	}

	void Start() {
		// ShowModal needs the modal built here, so it can only be called after Start.
		CreateModal();
	}

	public static TextMesh Resume { get { return _instance.resume; } }
	public static TextMesh Restart { get { return _instance.restart; } }
	public static TextMesh Exit { get { return _instance.exit; } }
	public static TextMesh LevelDay { get { return _instance.levelDay; } }
	public static TextMesh NewRecord { get { return _instance.newRecord; } }
	public static PackedSprite SoundButton { get { return _instance.soundButton; } }

	public static void ShowModal(string text, string sender) {
		// Captions come from TextManager, replacing the literal YES and NO labels set in
		// ModalButton.
		ShowModal(text, sender, TextManager.Get("YES"), TextManager.Get("NO"));
	}

	public static void ShowModal(string text, string sender, string yes, string no) {
		_instance._ShowModal(text, sender, yes, no);
	}

	protected void _ShowModal(string text, string sender, string yes, string no) {
		modalText.text = Func.BreakText(text, 28);
		yesText.text = yes;
		noText.text = no;
		modalSender = sender;
		Vector3 pos = modal.position;
		pos.x = 0.025f * ScreenInfo.Width;
		modal.positionTo(0.35f, pos, Easing.Exponential.easeOut);
	}

	protected void HideModal() {
		// Cleared first so a second tap during the slide-out does nothing; Clicked already holds
		// the sender.
		modalSender = null;
		Vector3 pos = modal.position;
		pos.x = 1000;
		modal.positionTo(0.15f, pos, Easing.Exponential.easeIn);
	}

	protected void Clicked(string sender, bool yes) {
		HideModal();
		switch (sender) {
		case "RestartText":
			if (yes) {
				// A retry is counted and saved before the Game scene reloads; game over's yes does
				// the same.
				PlayerInfo.UpdateRetries();
				PlayerInfo.Save();
				LoadingManager.LoadScene("Game");
			} else {
				// No on restart or exit returns to the pause menu by unlocking its input.
				PauseState.inputLocked = false;
			}
			break;
		case "ExitText":
			if (yes) {
				LoadingManager.LoadScene("MainMenu");
			} else {
				PauseState.inputLocked = false;
			}
			break;
		case "GameOver":
			if (yes) {
				PlayerInfo.UpdateRetries();
				PlayerInfo.Save();
				LoadingManager.LoadScene("Game");
			} else {
				// Game over has no way back to play: no leaves for the main menu.
				LoadingManager.LoadScene("MainMenu");
			}
			break;
		}
	}

	protected void CreateModal() {
		UIText text = GameManager.UIText;
		modal = new UISprite();
		textToolkit.addSprite(modal);
		modal.setSpriteImage("popup_bckgrnd.png");
		modal.setSize(0.95f * ScreenInfo.Width, 0.38f * ScreenInfo.Height);
		modal.zIndex = 8;
		modal.positionCenter();
		// Parked off-screen right at x 1000, at the same height it slides in at.
		modal.position = new Vector3(1000, -ScreenInfo.Height / 2 + modal.height / 2, 8);

		modalText = text.addTextInstance("", 0, 0, 0.65f * ScreenInfo.FontFactor, 2, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		modalText.parentUIObject = modal;
		modalText.positionFromCenter(-0.05f, 0);

		yesText = ModalButton(text, "green_off.png", "green_on.png", true, out yesBtn);
		noText = ModalButton(text, "red_off.png", "red_on.png", false, out noBtn);
	}

	/// <summary>YES at the modal's bottom left or NO at its bottom right, with its label.</summary>
	protected UITextInstance ModalButton(UIText text, string file, string highlightedFile, bool yes, out UIFadingButton button) {
		button = UIFadingButton.create(textToolkit, file, highlightedFile, 0, 0, 8);
		button.setSize(modal.width * 0.29f, modal.height * 0.29f);
		button.parentUIObject = modal;
		if (yes) {
			button.positionFromBottomLeft(0.08f, 0.07f);
		} else {
			button.positionFromBottomRight(0.08f, 0.07f);
		}
		// Each delegate captures its own yes value, so one handler body serves both buttons.
		button.onTouchUpInside += delegate(UIButton sender) {
			if (modalSender != null) {
				Clicked(modalSender, yes);
			}
		};
		UITextInstance label = text.addTextInstance(yes ? "YES" : "NO", 0, 0, 0.8f * ScreenInfo.FontFactor, 5, Color.white, UITextAlignMode.Center, UITextVerticalAlignMode.Middle);
		label.parentUIObject = button;
		label.positionCenter();
		return label;
	}
}
