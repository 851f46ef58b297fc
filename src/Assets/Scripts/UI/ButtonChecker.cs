using UnityEngine;

/// <summary>
/// Game scene: a tap on a "Button"-tagged object clicks it (in the pause menu it goes to PauseState).
/// Returns true when the tap was used, so that it aims no gun.
/// </summary>
public class ButtonChecker : MonoBehaviour {
	public bool Clicked() {
		GameObject hit = ButtonRaycast.Find();
		if (StateManager.CurrentState.Type() == StateManager.PAUSE) {
			if (hit != null) {
				PauseState.ButtonClicked(hit.name);
			}
			return PauseState.inputLocked;
		}
		if (hit == null) {
			return false;
		}
		Button button = hit.GetComponent<Button>();
		if (button != null) {
			button.Clicked();
		}
		return true;
	}
}
