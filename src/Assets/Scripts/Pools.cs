using UnityEngine;

/// <summary>
/// One-off effects by name: an explosion spawned where it happens, gone once it has played.
/// </summary>
public class Pools : MonoBehaviour {
	public ParticleSystem[] items;

	private static Pools _instance;

	void Awake() {
		_instance = this;
	}

	public static ParticleSystem SpawnItem(string name, Vector3 pos) {
		ParticleSystem prefab = System.Array.Find(_instance.items, p => p.name == name);
		if (prefab == null) {
			return null;
		}
		ParticleSystem item = (ParticleSystem)Instantiate(prefab, pos, Quaternion.identity);
		item.Play();
		Destroy(item.gameObject, item.duration);
		return item;
	}
}
