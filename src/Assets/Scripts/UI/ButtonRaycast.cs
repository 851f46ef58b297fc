using UnityEngine;

/// <summary>
/// Finds the "Button"-tagged object under the pointer: the nearest visible one whose collider the tap's ray hits.
/// </summary>
public static class ButtonRaycast {
	public static GameObject Find() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		Vector3 origin = ray.origin;
		origin.z = -100;
		ray.origin = origin;
		GameObject best = null;
		float bestDist = float.MaxValue;
		RaycastHit hit;
		foreach (GameObject b in GameObject.FindGameObjectsWithTag("Button")) {
			AutoSpriteBase sprite = b.GetComponent<AutoSpriteBase>();
			if (b.collider == null || (sprite != null && sprite.IsHidden())) {
				continue;
			}
			if (b.collider.Raycast(ray, out hit, 1000) && hit.distance < bestDist) {
				best = b;
				bestDist = hit.distance;
			}
		}
		return best;
	}
}
