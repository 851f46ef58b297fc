/*
 * Helpers for sprite animations, sprite-manager membership, bounds tests, alpha access and tweens
 * on sprites. Animation lookup is a linear search by name that yields null or 0 when nothing
 * matches. The tween helpers always un-hide the sprite before starting a tween through Go.to.
 */
using System;
using UnityEngine;

public static class SMUtils {
	public static UVAnimation GetAnim(AutoSpriteBase sprite, String name) {
		if(sprite == null)
			return null;
		for(int i = 0; i < sprite.animations.Length; i++) {
			// The first animation whose name matches is returned.
			if(sprite.animations[i].name == name)
				return sprite.animations[i];
		}
		
		return null;
	}
	
	public static Boolean HasAnim(this AutoSpriteBase sprite, String name) {
		return GetAnim(sprite, name) != null;
	}
	
	public static int GetAnimLength(AutoSpriteBase sprite, String name) {
		UVAnimation anim = GetAnim(sprite, name);
		if(anim != null)
			return anim.GetFrameCount();
		return 0;
	}
	
	public static void SetPose(AutoSpriteBase sprite, String anim, int frame) {
		if(sprite == null)
			return;
		// Playing from the given frame and pausing at once holds the sprite on that single frame.
		sprite.PlayAnim(anim, frame);
		sprite.PauseAnim();
	}
	
	public static void SetRandomPose(AutoSpriteBase sprite, String anim) {
		// Random.Range with int bounds excludes the maximum, so a 6-frame animation yields frames
		// 0 to 5; a missing animation yields Range(0,0), which is 0.
		SetPose(sprite, anim, UnityEngine.Random.Range(0,SMUtils.GetAnimLength(sprite, anim)));
	}
	
	public static void SetManager(this AutoSpriteBase sprite, SpriteManager newManager) {
		// Nothing happens when the manager is already newManager; otherwise the sprite leaves the
		// old manager before being added to the new one.
		if(sprite.manager != newManager) {
			if(sprite.manager != null)
				sprite.manager.RemoveSprite(sprite);
			if(newManager != null)
				newManager.AddSprite(sprite);
		}
	}
	
	public static Boolean contains(this SpriteRoot self, Vector2 point) {
		// Treats transform.position as the lower-left corner with inclusive edges: position
		// (10,20), width 5, height 4 contains x from 10 to 15 and y from 20 to 24.
		Vector3 pos = self.transform.position;
		return point.x >= pos.x &&
				point.x <= pos.x+self.width &&
				point.y >= pos.y &&
				point.y <= pos.y+self.height;
	}
	
	public static Boolean contains(this SpriteRoot self, Vector3 point) {
		// Same test as the Vector2 overload; the point's z is ignored.
		Vector3 pos = self.transform.position;
		return point.x >= pos.x &&
				point.x <= pos.x+self.width &&
				point.y >= pos.y &&
				point.y <= pos.y+self.height;
	}
	
	public static float alpha(this SpriteRoot self) {
		return self.color.a;
	}
	
	public static void setAlpha(this SpriteRoot self, float val) {
		// The color is copied, changed and pushed back through SetColor so the sprite applies the
		// new value.
		Color c = self.color;
		c.a = val;
		self.SetColor(c);
	}

	/** Tweens Sprite's alpha from value to endValue. This method will automatically call Hide(false) on the target sprite! */
	public static Tween alphaTo( this SpriteRoot self, float duration, float endValue )
	{
		self.Hide(false);
		return Go.to( self, duration, new TweenConfig().spriteAlpha( endValue ) );
	}


	/** Tweens Sprite's alpha from a custom starting point to an end value. This method will automatically call Hide(false) on the target sprite! */
	public static Tween alphaFromTo( this SpriteRoot self, float duration, float startValue, float endValue )
	{
		self.Hide(false);
		// The start alpha is set before the tween begins so the fade runs from startValue rather
		// than from the current alpha.
		self.setAlpha(startValue);

		return Go.to( self, duration, new TweenConfig().spriteAlpha( endValue ));
	}
	
	public static Tween colorTo( this SpriteRoot self, float duration, Color endValue )
	{
		self.Hide(false);
		return Go.to( self, duration, new TweenConfig().spriteColor( endValue ));
	}
	
	public static Tween sizeTo( this SpriteRoot self, float duration, Vector2 endValue )
	{
		// Un-hides the sprite and tweens its size toward endValue over duration, returning the
		// Tween.
		self.Hide(false);
		return Go.to( self, duration, new TweenConfig().spriteSize( endValue ));
	}
}
