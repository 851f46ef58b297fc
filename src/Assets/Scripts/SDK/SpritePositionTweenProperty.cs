/*
 * Tweens the world x and y of an AutoSpriteBase. Validation finds the sprite and init caches its
 * Transform. prepareForUse sets start and end from the current position and the given value before
 * the Vector2 base derives the delta. Each tick writes the interpolated x and y and leaves z as it
 * is.
 */
using UnityEngine;


public class SpritePositionTweenProperty : AbstractVector2TweenProperty
{	
	protected AutoSpriteBase sprite;

	protected Transform tr;
	
	public SpritePositionTweenProperty(Vector2 endValue, bool isRelative = false) : base(endValue, isRelative)
	{
	}
	
	public override bool validateTarget(object target)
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
	
	public override void init(Tween owner)
	{
		base.init(owner);
		
		// Relies on validateTarget having set sprite before init runs.
		tr = sprite.transform;
	}
	
	public override void prepareForUse()
	{
		// first lets figure out what our start and end positions should be.
		_endValue = _originalEndValue;
		
		if (_ownerTween.isFrom) {
			_startValue = _endValue;
			
			_endValue.Set(tr.position.x, tr.position.y);
		}
		else {
			_startValue.Set(tr.position.x, tr.position.y);
		}
		
		base.prepareForUse();
	}
	
	public override void tick(float totalElapsedTime)
	{
		float t = _easeFunction(totalElapsedTime, 0.0f, 1.0f, _ownerTween.duration);
			
		Vector2 newPos = GoTweenUtils.unclampedVector2Lerp(_startValue, _diffValue, t);
		
		// Copying the whole position keeps z, so the tween never changes the sprite's depth.
		Vector3 tr_pos = tr.position;
		tr_pos.x = newPos.x;
		tr_pos.y = newPos.y;
		
		tr.position = tr_pos;
	}
}
