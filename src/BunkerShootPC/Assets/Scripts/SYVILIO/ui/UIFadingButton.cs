/*
 * A UIToolkit button with a second sprite, at one depth less, used as a highlight: create reads
 * sizes and UVs from the atlas, the constructor adds the highlight fully transparent, and touches
 * tween its alpha up and down.
 */
using UnityEngine;
using System;

/// <summary>
/// A button whose highlight is a second sprite faded in while it is pressed, over fadeTime.
/// </summary>
public class UIFadingButton : UIButton {
	public UISprite highlightedSprite;
	protected float fadeTime;

	public UIFadingButton(UIToolkit manager, Rect frame, int depth, UIUVRect uvFrame, UIUVRect highlightedUVframe, float fadeTime) : base(manager, frame, depth, uvFrame, highlightedUVframe) {
		this.fadeTime = fadeTime;
		// Parented to the button at its origin and sized to its frame; setSizes keeps the two
		// matched later.
		highlightedSprite = new UISprite(new Rect(0, 0, frame.width, frame.height), depth - 1, highlightedUVframe);
		manager.addSprite(highlightedSprite);
		highlightedSprite.parentUIObject = this;
		highlightedSprite.setAlpha(0f);
	}

	public static UIFadingButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos, int depth, float fadeTime = 0.2f) {
		UITextureInfo info = manager.textureInfoForFilename(filename);
		// The frame comes from the normal image only; the highlight file lends just its UVs, drawn
		// at that size.
		Rect frame = new Rect(xPos, yPos, info.frame.width, info.frame.height);
		return new UIFadingButton(manager, frame, depth, info.uvRect, manager.textureInfoForFilename(highlightedFilename).uvRect, fadeTime);
	}

	/// <summary>Sizes the button and its highlight.</summary>
	public void setSizes(float w, float h) {
		setSize(w, h);
		highlightedSprite.setSize(w, h);
	}

	public override void onTouchBegan(Touch touch, Vector2 touchPos) {
		base.onTouchBegan(touch, touchPos);
		highlightedSprite.alphaTo(fadeTime, 1f, Easing.Linear.easeIn);
	}

	public override void onTouchEnded(Touch touch, Vector2 touchPos, bool touchWasInsideTouchFrame) {
		// Fade-out starts before the base handler runs.
		highlightedSprite.alphaTo(fadeTime, 0f, Easing.Linear.easeOut);
		base.onTouchEnded(touch, touchPos, touchWasInsideTouchFrame);
	}
}
