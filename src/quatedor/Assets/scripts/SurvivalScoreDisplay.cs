/*
 * Shows the survival score on the HUD through static methods that go to the one instance stored in
 * Awake. Start tints the text, scales its x position by screen width and deactivates the whole
 * object outside survival mode.
 */
using UnityEngine;

public class SurvivalScoreDisplay : MonoBehaviour {
	
	public static Color textCol = new Color(51 / 255.0f, 56 / 255.0f, 49 / 255.0f, 1f);
	
	public TextMesh text;
	public PackedSprite icon;
	
	protected float fadeTime = 0.3f;
	protected float showingTime = 2f;
	
	protected bool fadingIn = false;
	protected bool fadingOut = false;
	protected float animTime = 0f;
	
	protected Color col = Color.white;
	
	private void Awake() {
		_instance = this;
	}
	
	private void Start() {
		text.renderer.material.color = textCol;
		Vector3 tmp = transform.position;
		tmp.x *= ScreenInfo.WidthFactor;
		transform.position = tmp;
		if(!PlayerInfo.IsSurvival) {
			gameObject.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Does nothing until an instance has run Awake.
	/// </summary>
	public static void SetScore(int score) {
		if(_instance == null) {
			return;
		}
		_instance.text.text = score.ToString();
	}
	
	/// <summary>
	/// Writes the alpha into both the icon colour and the static textCol, so the text alpha is
	/// shared.
	/// </summary>
	private void SetAlpha(float a) {
		col.a = a;
		textCol.a = a;
		icon.SetColor(col);
		text.renderer.material.color = textCol;
	}
	
	/// <summary>
	/// Moves the icon to another sprite manager and the text to the given layer; there is no null
	/// check here, unlike SetScore.
	/// </summary>
	public static void SwitchToLayer(SpriteManager sm, int layer) {
		_instance._SwitchToLayer(sm, layer);
	}
	
	private void _SwitchToLayer(SpriteManager sm, int layer) {
		icon.SetManager(sm);
		text.gameObject.layer = layer;
	}
	
	private static SurvivalScoreDisplay _instance = null;
}
