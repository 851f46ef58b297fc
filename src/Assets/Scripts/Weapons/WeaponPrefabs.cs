using UnityEngine;

/// <summary>
/// The game scene's weapon prefabs, found by name (an item id, "reloading", "bullet_vehicle"...).
/// </summary>
public class WeaponPrefabs : MonoBehaviour {
	public GameObject[] prefabs;

	private static WeaponPrefabs _instance;

	void Awake() {
		_instance = this;
	}

	/// <summary>The prefab of that name, or null.</summary>
	public static GameObject Get(string name) {
		return System.Array.Find(_instance.prefabs, p => p.name == name);
	}
}
