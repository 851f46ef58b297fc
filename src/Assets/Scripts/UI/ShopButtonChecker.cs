using UnityEngine;

/// <summary>
/// Shop and store: a tap on a "Button"-tagged object clicks it, unless input is locked.
/// </summary>
public class ShopButtonChecker : MonoBehaviour {
	public static bool InputLocked { get; set; }

	void Awake() {
		InputLocked = false;
	}

	public bool Clicked() {
		if (InputLocked) {
			return false;
		}
		GameObject hit = ButtonRaycast.Find();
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
