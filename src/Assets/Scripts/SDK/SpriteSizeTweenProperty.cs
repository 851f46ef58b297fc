/*
 * Tweens the width and height of an AutoSpriteBase. Validation finds the sprite on the target, and
 * prepareForUse takes start and end from the current size and the given value. The Vector2 base
 * then derives the delta, and each tick passes the interpolated size to SetSize.
 */
using UnityEngine;


public class SpriteSizeTweenProperty : AbstractVector2TweenProperty
{	
	protected AutoSpriteBase sprite;
			
	public SpriteSizeTweenProperty( Vector2 endValue, bool isRelative = false ) : base( endValue, isRelative )
	{
	}
	
	
	public override bool validateTarget( object target )
	{
		sprite = target as AutoSpriteBase;
		
		if (sprite == null) {
			GameObject go = target as GameObject;
			if (go != null) {
				sprite = go.GetComponent<AutoSpriteBase>();
			}

			if (sprite == null) {
				Transform tr = target as Transform;
				if (tr != null)
					sprite = tr.GetComponent<AutoSpriteBase>();
			}
		}
		
		
		return sprite != null;
	}
	
	
	public override void init( Tween owner )
	{
		base.init( owner );
	}
	
	
	public override void prepareForUse()
	{
		// first lets figure out what our start and end sizes should be.
		_endValue = _originalEndValue;
		
		if( _ownerTween.isFrom )
		{
			_startValue = _endValue;
			// A from-tween starts at the given size and ends at the sprite's current size.
			_endValue.Set(sprite.width, sprite.height);
		}
		else
		{
			_startValue.Set(sprite.width, sprite.height);
		}
		
		base.prepareForUse();
	}
	
	
	public override void tick( float totalElapsedTime )
	{
		float t = _easeFunction( totalElapsedTime, 0.0f, 1.0f, _ownerTween.duration );
			
		// Interpolates from the start size by the delta that the base computed in prepareForUse.
		Vector2 newSize = GoTweenUtils.unclampedVector2Lerp(_startValue, _diffValue, t);
		
		sprite.SetSize(newSize.x, newSize.y);
	}
	
}
