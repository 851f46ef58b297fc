/*
 * Tweens only the alpha of an AutoSpriteBase. Validation accepts the sprite itself or a GameObject
 * or Transform that carries one. prepareForUse reads the current alpha through SMUtils to set
 * start, end and delta, and each tick writes the eased alpha back while keeping the sprite's
 * current RGB.
 */
using UnityEngine;


public class SpriteAlphaTweenProperty : AbstractTweenProperty
{
	protected float _originalEndValue;
	protected float _startValue;
	protected float _endValue;
	protected float _diffValue;
	
	protected AutoSpriteBase sprite;
	
	protected Color tmpCol;

	public SpriteAlphaTweenProperty( float endValue, bool isRelative = false ) : base( isRelative )
	{
		_originalEndValue = endValue;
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
	
	public override void prepareForUse()
	{
		if (sprite == null) {
			// Only a direct AutoSpriteBase target is picked up here; a GameObject or Transform
			// target resolves only through validateTarget.
			sprite = _ownerTween.target as AutoSpriteBase;
		}
		
		tmpCol = new Color();
	
		_endValue = _originalEndValue;
		
		if( _ownerTween.isFrom )
		{
			// A from-tween starts at the given alpha and ends at the sprite's current alpha.
			_startValue = _endValue;
			_endValue = SMUtils.alpha(sprite);
		}
		else
		{
			_startValue = SMUtils.alpha(sprite);
		}

		// if isRelative we need to add the original value to the end value.
		if( _isRelative && !_ownerTween.isFrom )
		{
			_diffValue = _endValue;
		}
		else
		{
			_diffValue = _endValue - _startValue;
		}
	}
	
	
	public override void tick( float totalElapsedTime )
	{
		float currentValue = _easeFunction( totalElapsedTime, _startValue, _diffValue, _ownerTween.duration );

		// The live color is read on each tick, so RGB changes made elsewhere are kept and only
		// alpha is replaced.
		tmpCol = sprite.color;
		tmpCol.a = currentValue;
		
		sprite.SetColor(tmpCol);
	}
}
