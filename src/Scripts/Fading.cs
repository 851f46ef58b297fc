using UnityEngine;

/// <summary>
/// A full-screen overlay that fades the screen to a colour and back (black unless set).
/// </summary>
public class Fading : MonoBehaviour {
	protected Color color = new Color(0f, 0f, 0f, 0f);
	protected float startAlpha, targetAlpha, duration, elapsed;
	protected bool fading;
	protected System.Action onComplete;

	private static Fading _instance;

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		Apply();
	}

	void Update() {
		if (!fading) {
			return;
		}
		elapsed += Time.deltaTime;
		float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
		color.a = Mathf.Lerp(startAlpha, targetAlpha, t);
		Apply();
		if (t >= 1f) {
			fading = false;
			System.Action handler = onComplete;
			onComplete = null;
			if (handler != null) {
				handler();
			}
		}
	}

	void Apply() {
		if (renderer != null) {
			renderer.material.color = color;
		}
	}

	public static void Fade(float duration, float alpha) {
		_instance.startAlpha = _instance.color.a;
		_instance.targetAlpha = alpha;
		_instance.duration = duration;
		_instance.elapsed = 0f;
		_instance.fading = true;
	}

	/// <summary>To clear.</summary>
	public static void FadeIn(float duration) {
		Fade(duration, 0f);
	}

	/// <summary>To opaque, before a scene changes.</summary>
	public static void FadeOut(float duration) {
		Fade(duration, 1f);
	}

	public static void Set(float alpha) {
		_instance.fading = false;
		_instance.color.a = alpha;
		_instance.Apply();
	}

	public static float GetAlpha() {
		return _instance.color.a;
	}

	/// <summary>The colour, keeping the alpha.</summary>
	public static void SetColor(Color c) {
		c.a = _instance.color.a;
		_instance.color = c;
		_instance.Apply();
	}

	/// <summary>Runs once, when the current or next fade ends.</summary>
	public static void SetOnCompleteHandler(System.Action handler) {
		_instance.onComplete = handler;
	}
}
