using UnityEngine;

/// <summary>
/// Breaks a vehicle into debris when it dies.
/// </summary>
public class UnitExploder : MonoBehaviour {
	public ParticleSystem debrisPrefab;
	protected float size = 1f;

	/// <summary>Sizes the debris to the unit.</summary>
	public void SetParams() {
		PackedSprite sprite = GetComponent<PackedSprite>();
		if (sprite != null) {
			size = Mathf.Max(sprite.width, sprite.height) / 100f;
		}
	}

	public void Enable() {
		if (debrisPrefab == null) {
			return;
		}
		ParticleSystem debris = (ParticleSystem)Instantiate(debrisPrefab, transform.position, Quaternion.identity);
		debris.transform.localScale = Vector3.one * size;
		debris.Play();
		Destroy(debris.gameObject, debris.duration);
	}
}
