using UnityEngine;

/// <summary>
/// TweenConfig properties for sprites and cameras, made of the tween property classes beside this file.
/// </summary>
public static class TweenConfigExtensions {
	public static TweenConfig spriteAlpha(this TweenConfig config, float endValue) {
		return config.addTweenProperty(new SpriteAlphaTweenProperty(endValue, false));
	}

	public static TweenConfig spriteColor(this TweenConfig config, Color endValue) {
		return config.addTweenProperty(new SpriteColorTweenProperty(endValue, false));
	}

	public static TweenConfig spriteSize(this TweenConfig config, Vector2 endValue) {
		return config.addTweenProperty(new SpriteSizeTweenProperty(endValue, false));
	}

	public static TweenConfig orthographicSize(this TweenConfig config, float endValue, bool isRelative = false) {
		return config.addTweenProperty(new OrthographicSizeTweenProperty(endValue, isRelative));
	}
}
