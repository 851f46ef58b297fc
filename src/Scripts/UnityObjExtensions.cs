/*
 * Reads, sets and tweens a TextMesh's alpha, colour and position; colour goes through its
 * renderer's material, and each tween helper returns its Go tween.
 */
using UnityEngine;

/// <summary>
/// Alpha, colour and position tweens for text meshes (their colour is their material's).
/// </summary>
public static class UnityObjExtensions {
	public static float alpha(this TextMesh self) {
		return self.renderer.material.color.a;
	}

	public static void setAlpha(this TextMesh self, float a) {
		Color c = self.renderer.material.color;
		c.a = a;
		self.renderer.material.color = c;
	}

	public static Tween alphaTo(this TextMesh self, float duration, float a, EaseType ease = EaseType.Linear) {
		// Only alpha changes: RGB is taken from the material now, when the tween is made.
		Color c = self.renderer.material.color;
		c.a = a;
		return Go.to(self.renderer.material, duration, new TweenConfig().materialColor(c).setEaseType(ease));
	}

	public static Tween colorTo(this TextMesh self, float duration, Color c) {
		return Go.to(self.renderer.material, duration, new TweenConfig().materialColor(c));
	}

	public static Tween positionTo(this TextMesh self, float duration, Vector3 pos) {
		return Go.to(self.transform, duration, new TweenConfig().position(pos));
	}
}
