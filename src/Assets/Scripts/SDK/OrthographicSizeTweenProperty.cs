/*
 * Tweens a camera's orthographic size. The Camera on the target Transform is found during
 * validation or preparation, prepareForUse fixes start, end and delta, and each tick writes the
 * eased value straight to the camera.
 */
using UnityEngine;


public class OrthographicSizeTweenProperty : AbstractTweenProperty
{
	protected float _originalEndValue;
	protected float _startValue;
	protected float _endValue;
	protected float _diffValue;
	
	protected Camera cam;
	
	
	public OrthographicSizeTweenProperty( float endValue, bool isRelative = false ) : base( isRelative )
	{
		_originalEndValue = endValue;
	}
	
	
	public override bool validateTarget( object target )
	{
		cam = (target as Transform).GetComponent<Camera>();
		return cam != null;
	}
	
	
	public override void prepareForUse()
	{
		if (cam == null)
			cam = (_ownerTween.target as Transform).GetComponent<Camera>();

		// Reset from the constructor value each time, because the from branch overwrites _endValue
		// with the camera's current size.
		_endValue = _originalEndValue;
		
		if( _ownerTween.isFrom )
		{
			// A from-tween swaps roles: the given value becomes the start and the camera's current
			// size the end.
			_startValue = _endValue;
			_endValue = cam.orthographicSize;
		}
		else
		{
			_startValue = cam.orthographicSize;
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

		cam.orthographicSize = currentValue;
	}
}
