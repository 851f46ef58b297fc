using UnityEngine;

/// <summary>
/// The HUD's medal counter: it shows PlayerInfo.Score.
/// </summary>
public class ScoreDisplay : MonoBehaviour {
	public TextMesh text;
	public PackedSprite icon;

	private static ScoreDisplay _instance = null;

	private void Awake() {
		_instance = this;
	}

	private void Start() {
		Vector3 tmp = transform.position;
		tmp.x *= ScreenInfo.WidthFactor;
		transform.position = tmp;
	}

	/// <summary>Does nothing where no HUD is shown.</summary>
	public static void SetScore(int score) {
		if (_instance == null) {
			return;
		}
		_instance.text.text = score.ToString();
	}

	public static void Show() {
		_instance.gameObject.SetActiveRecursively(true);
		SetScore(PlayerInfo.Score);
	}

	public static void SwitchToLayer(SpriteManager sm, int layer) {
		_instance.icon.SetManager(sm);
		_instance.text.gameObject.layer = layer;
	}
}
