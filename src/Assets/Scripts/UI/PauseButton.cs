using UnityEngine;

/// <summary>
/// The HUD's pause button (named "PauseButton").
/// </summary>
public class PauseButton : Button {
	public static bool ShouldCheckClick;
	private static PauseButton _instance;

	void Awake() {
		_instance = this;
		ShouldCheckClick = false;
	}

	public override void Clicked() {
		if (StateManager.CurrentState.Type() == StateManager.GAME && GameManager.AllowPause) {
			StateManager.ChangeState(new PauseState());
		}
	}

	/// <summary>A touch ended: remembers whether it ended on the button, for CheckClick.</summary>
	public static void TouchUp() {
		ShouldCheckClick = ButtonRaycast.Find() == _instance.gameObject;
	}

	public static void CheckClick() {
		if (ShouldCheckClick) {
			ShouldCheckClick = false;
			_instance.Clicked();
		}
	}
}
