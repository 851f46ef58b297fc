using UnityEngine;

/// <summary>
/// Store scene: hands taps to the button checker unless locked.
/// </summary>
public class InAppsInputManager : MonoBehaviour {
	public ShopButtonChecker buttonChecker;
	protected bool locked = false;

	private static InAppsInputManager instance;

	void Awake() { instance = this; }

	void Update() {
		if (Input.GetMouseButtonDown(0) && !locked) {
			buttonChecker.Clicked();
		}
	}

	public static bool Locked { get { return instance.locked; } set { instance.locked = value; } }
}
