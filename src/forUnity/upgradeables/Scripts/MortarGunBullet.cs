/*
 * Gives a mortar shell a shadow at its target that shrinks as the shell falls. The shadow is made
 * lazily on the first SetTarget or at Start, whichever comes first. It is parented beside the
 * shell rather than to it, so it stays put, and it fades out when the shell hits.
 */
using UnityEngine;

public class MortarGunBullet : Bullet {

	public PackedSprite shadowPrefab;
	private PackedSprite shadow;
	
	public override void Start() {
		base.Start();
		InitShadow();
	}
	
	public override void Update() {
		base.Update();
		if(targetV3isSet) {
			tmpDist.Set(targetV3.x - tr.position.x, targetV3.y - tr.position.y);
			dist = tmpDist.sqrMagnitude;
			// Squared remaining distance over targetDist: at t = 1 the scale is 2.6, and at the
			// target it is 0.6.
			float t = dist/targetDist;
			shadow.Scale = 2*(t+0.3f);
		}
	}
	
	private void InitShadow() {
		if(shadow != null) {
			return;
		}
		shadow = UnitFactory.CreateWeaponFromPrefab(shadowPrefab.gameObject).GetComponent<PackedSprite>();
		shadow.transform.parent = this.transform.parent;
		SMUtils.setAlpha(shadow, 0);
		shadow.Hide(true);
	}
	
	public override void Hit() {
		base.Hit();
		SMUtils.alphaTo(shadow, 0.2f, 0);
	}
	
	public override void SetTarget(Transform tgt) {
		base.SetTarget(tgt);
		InitShadow();
		if(tgt != null) {
			Vector3 v3 = tgt.position;
			v3.z = UnitSpawner.UNIT_Z + 10;
			shadow.transform.position = v3;
			SMUtils.alphaTo(shadow, 0.7f, 0.6f);
			shadow.Hide(false);
		}
		else {
			SMUtils.setAlpha(shadow, 0);
			shadow.Hide(true);
		}
	}
	
	public override void SetTarget(Vector3 tgt) {
		base.SetTarget(tgt);
		InitShadow();		
		Vector3 v3 = tgt;
		v3.z = UnitSpawner.UNIT_Z + 10;
		shadow.transform.position = v3;
		SMUtils.alphaTo(shadow, 0.7f, 0.6f);
		shadow.Hide(false);
	}
	
}
