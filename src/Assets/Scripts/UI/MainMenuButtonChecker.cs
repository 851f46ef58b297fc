using UnityEngine;

/// <summary>
/// Main menu: a tap on a "Button"-tagged object clicks it; the leaderboards button shows the leaderboards.
/// </summary>
public class MainMenuButtonChecker : MonoBehaviour {
	public static bool Locked;

	void Awake() {
		Locked = false;
		LoadingManager.Reset();
	}

	void Update() {
		if (Locked || !Input.GetMouseButtonDown(0)) {
			return;
		}
		GameObject hit = ButtonRaycast.Find();
		if (hit == null) {
			return;
		}
		SoundManager.PlayClickSound();
		if (hit.name == "Leaderboards") {
			Locked = true;
			SocialManager.ShowLeaderboardUI();
			Locked = false;
			return;
		}
		Button button = hit.GetComponent<Button>();
		if (button != null) {
			button.Clicked();
		}
	}
}
