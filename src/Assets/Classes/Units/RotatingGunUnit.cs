/*
 * Each frame, after the base unit's update, turns the gun transform so it points toward the object
 * named "Roof", which is looked up once in Start.
 */
using UnityEngine;

public class RotatingGunUnit : BaseUnit {
	public Transform gun, target;
	public PackedSprite gunSprite;

	private float targetAngle = 0, currentAngle = 0;

	protected override void Start () {
		base.Start();

		target = GameObject.Find("Roof").transform;
	}

	protected override void Update () {
		base.Update();

		UpdateRotation();
	}

	protected void UpdateRotation() {
		Vector3 direction = target.position - gun.transform.position;
		direction.z = 0;
		direction.Normalize();

		targetAngle = Vector3.Angle(Vector3.down, direction);
		if(transform.position.x < target.position.x) {
			targetAngle = -targetAngle;
		}
		// RotateAround turns relative to the gun's present orientation, so only the change since
		// the last frame is applied; currentAngle remembers the angle already reached.
		gun.transform.RotateAround(gun.transform.position, Vector3.back, targetAngle - currentAngle);
		currentAngle = targetAngle;
	}
}
