/*
 * One looping music source kept across scenes; each frame Update lerps a fade volume and applies
 * it times the master level.
 */
using UnityEngine;

/// <summary>
/// The background music. volumeTo fades it; SetVolume is the master level (0 when sound is off).
/// </summary>
public class GameMusic : MonoBehaviour {
	protected float volume = 1f, startVolume, targetVolume = 1f, duration, elapsed;
	protected float master = 1f;

	private static GameMusic _instance;

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
		if (audio != null) {
			audio.loop = true;
			audio.Play();
		}
	}

	void Update() {
		elapsed += Time.deltaTime;
		// Lerp clamps, so volume rests at target after the fade; zero duration jumps at once. 0.2
		// to 1 over 2 s gives 0.6 at 1 s.
		volume = Mathf.Lerp(startVolume, targetVolume, duration <= 0f ? 1f : elapsed / duration);
		if (audio != null) {
			audio.volume = volume * master;
		}
	}

	public static void volumeTo(float vol, float dur) {
		if (_instance == null) {
			return;
		}
		_instance.startVolume = _instance.volume;
		_instance.targetVolume = vol;
		_instance.duration = dur;
		_instance.elapsed = 0f;
	}

	public static void SetVolume(float val) {
		if (_instance == null) {
			return;
		}
		_instance.master = val;
	}
}
