using UnityEngine;

/// <summary>
/// Changes scenes behind a loading overlay and remembers the scene it came from.
/// </summary>
public class LoadingManager : MonoBehaviour {
	public GameObject overlay;

	private static LoadingManager _instance;
	private static string prevScene;
	private static bool keepOnScreen;

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		ShowOverlay(false);
	}

	public static void LoadScene(string name) {
		prevScene = Application.loadedLevelName;
		ShowOverlay(true);
		Application.LoadLevel(name);
	}

	public static void LoadPrevScene() {
		LoadScene(string.IsNullOrEmpty(prevScene) ? "MainMenu" : prevScene);
	}

	/// <summary>A new scene is up: the overlay goes, unless it was asked to stay.</summary>
	public static void Reset() {
		if (!keepOnScreen) {
			ShowOverlay(false);
		}
	}

	public static void KeepOnScreen() {
		keepOnScreen = true;
	}

	public static void Hide() {
		keepOnScreen = false;
		ShowOverlay(false);
	}

	static void ShowOverlay(bool show) {
		if (_instance != null && _instance.overlay != null) {
			_instance.overlay.SetActive(show);
		}
	}
}
