/*
 * Tweens the full color of an AutoSpriteBase. Validation finds the sprite on the target, and
 * prepareForUse picks start and end colors from the sprite and the given value before deferring to
 * the base class. tick eases a factor from 0 to 1 and passes it, with _startValue and _diffValue,
 * to GoTweenUtils.unclampedColorLerp.
 */
using UnityEngine;


public class SpriteColorTweenProperty : AbstractColorTweenProperty
{	
	protected AutoSpriteBase sprite;
			
	public SpriteColorTweenProperty( Color endValue, bool isRelative = false ) : base( endValue, isRelative )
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
		// first lets figure out what our start and end colors should be.
		_endValue = _originalEndValue;
		
		if( _ownerTween.isFrom )
		{
			_startValue = _endValue;
			_endValue = sprite.color;
		}
		else
		{
			_startValue = sprite.color;
		}
		
		// Runs after start and end are set, so the base preparation sees them.
		base.prepareForUse();
	}

	
	public override void tick( float totalElapsedTime )
	{
		float t = _easeFunction( totalElapsedTime, 0.0f, 1.0f, _ownerTween.duration );
			
		Color newColor = GoTweenUtils.unclampedColorLerp( _startValue, _diffValue, t );
		
		sprite.SetColor(newColor);
	}
	
}
