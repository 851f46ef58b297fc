using UnityEngine;

/// <summary>
/// The game scene's cameras: the main one and the one that shows tutorials (layer 11).
/// </summary>
public class Cameras : MonoBehaviour {
	public Camera main;
	public Camera tutorial;

	private static Cameras _instance;

	void Awake() {
		_instance = this;
	}

	public static Camera Main { get { return _instance.main; } }
	public static Camera Tutorial { get { return _instance.tutorial; } }
}
