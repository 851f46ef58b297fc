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
		Vector3 xyz = target.position - gun.transform.position;
		xyz.z = 0;
		xyz.Normalize();

		targetAngle = Vector3.Angle(Vector3.down, xyz);
		if(transform.position.x < target.position.x) {
			targetAngle = -targetAngle;
		}
		gun.transform.RotateAround(gun.transform.position, Vector3.back, targetAngle - currentAngle);
		currentAngle = targetAngle;
	}
}
