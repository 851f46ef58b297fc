using UnityEngine;

/// <summary>
/// The button under an artillery-slot gun: a tap fires the gun once it has reloaded.
/// </summary>
public class HeavyWeaponButton : Button {
	public Gun gun;
	public Crosshair crosshair;

	public override void Clicked() {
		if (gun != null && gun.CanAutoShoot) {
			gun.AutoShoot();
		}
	}
}
