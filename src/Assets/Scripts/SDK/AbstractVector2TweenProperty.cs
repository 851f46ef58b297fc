/*
 * Base for tween properties that animate a Vector2 on a Transform target. Subclasses fill
 * _startValue and _endValue from their target, then call prepareForUse here to derive _diffValue,
 * the change the tween applies.
 */
using UnityEngine;


public abstract class AbstractVector2TweenProperty : AbstractTweenProperty
{
	protected Transform _target;
	protected Vector2 _originalEndValue;
	protected Vector2 _startValue = new Vector2();
	protected Vector2 _endValue = new Vector2();
	protected Vector2 _diffValue = new Vector2();
	
	
	public AbstractVector2TweenProperty() : base( false )
	{}
	
	
	public AbstractVector2TweenProperty( Vector2 endValue, bool isRelative = false ) : base( isRelative )
	{
		_originalEndValue = endValue;
	}
	
	
	public override bool validateTarget( object target )
	{
		return target is Transform;
	}
	
	
	public override void prepareForUse()
	{
		// if isRelative we need to add the original value to the end value.
		if( _isRelative && !_ownerTween.isFrom )
		{
			// A relative to-tween uses the end value directly as the delta, instead of end minus
			// start.
			_diffValue = _endValue;
		}
		else
		{
			_diffValue = _endValue - _startValue;
		}
	}
}
