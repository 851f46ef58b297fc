using UnityEngine;

/// <summary>
/// The star panel at the end of a phase: the stars of this phase, then of the whole location.
/// </summary>
public class StarsAnim : MonoBehaviour {
	public PackedSprite[] stars;
	public static Color offCol = new Color(0.3f, 0.3f, 0.3f, 0.6f);

	private static StarsAnim _instance;

	void Awake() {
		_instance = this;
	}

	public static void StartAnim(bool thisPhase, int starCount) {
		_instance._StartAnim(thisPhase, starCount);
	}

	protected void _StartAnim(bool thisPhase, int starCount) {
		for (int i = 0; i < stars.Length; i++) {
			bool on = i < starCount;
			stars[i].SetColor(on ? Color.white : offCol);
			if (on) {
				stars[i].transform.localScale = Vector3.one * 1.5f;
				Go.to(stars[i].transform, 0.3f, new TweenConfig().setDelay(i * 0.2f).scale(1f).setEaseType(EaseType.BackOut));
			}
		}
		Debug.Log((thisPhase ? "Stars this phase: " : "Stars of the location: ") + starCount);
	}
}
