/*
 * A gun whose sprite never turns; it only tracks the aim angle so that bullets leave in the right
 * direction. SetTarget sets the angle directly and starts no timed swing, so Update goes straight
 * to tracking and firing.
 */
using UnityEngine;

public class NonRotatingGun : Gun {

	public override void SetTarget(Transform newTarget) {
		target = newTarget;
		targetUnit = newTarget.GetComponent<BaseUnit>();
		targetV3 = newTarget.position;
		
		Vector3 tmp = newTarget.position;
		tmp = tmp - bunkerBase.position;
		tmp.z = 0;
		tmp.Normalize();
		targetAngle = Vector3.Angle(Vector3.up, tmp);

		if(targetV3.x > bunkerBase.position.x) {
			targetAngle = -targetAngle;
		}
		startAngle = currentAngle;
		targetV3isSet = true;
	}
	
	public override void SpawnBullet() {
		Bullet b = bullets.Obtain();
		b.SetGun(this);
		
		SMUtils.SetManager(b.sprite, spriteManagerForBullets);
		
		if(barrel != null) {
			b.SetOriginAndRot(flash.position, Quaternion.identity);			
		}
		else {
			Vector3 flashPos = transform.position;
			// Without a barrel the bullet starts 30 units above the gun before it is turned about
			// the bunker base.
			flashPos.y += 30;
			b.SetOriginAndRot(flashPos, Quaternion.identity);			
		}

		b.transform.RotateAround(bunkerBase.position, Vector3.forward, currentAngle + UnityEngine.Random.Range(-0.5f, 0.5f));
		
		if(target != null) {
			b.SetTarget(target);
		}
		else {
			b.SetTarget(targetV3);
		}
		
		SoundManager.PlaySound(fireSound, UnityEngine.Random.Range(0.8f, 1.2f));
	}
	
	protected override void UpdateTargeting() {}
	
	protected override void UpdateRotation() {
		if(target != null)
			targetV3 = target.position;
		Vector3 tmp = targetV3;
		tmp = tmp - bunkerBase.position;
		tmp.z = 0;
		tmp.Normalize();
		targetAngle = Vector3.Angle(Vector3.up, tmp);
		
		if(targetV3.x > bunkerBase.position.x) {
			targetAngle = -targetAngle;
		}
		// Only the stored angle changes; the transform is left as it is.
		currentAngle = targetAngle;
	}
}
