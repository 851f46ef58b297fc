/*
 * Turns the gun into a mortar that drops a burst of shells on random points instead of aiming.
 * AutoShoot loads maxAmmo shells and picks a first point. Each Shoot uses one shell, picks the
 * next point and waits bulletFreq. The last shell clears the target and starts a reload of
 * shotFreq seconds, shown on the Reloading bar. Aiming swings and barrel rotation are turned off.
 */
using UnityEngine;

public class MortarGun : Gun {

	public float bulletFreq = 1.5f;
	private int ammo;
	private int maxAmmo;
	private bool isReloading;
	
	
	private Vector3 tgt = new Vector3();
	
	protected override void Update() {
		base.Update();
		if(paused) {
			return;
		}
		
		recoilTime+= Time.deltaTime;
		float newRecoil = Mathf.Lerp(recoilAmount, 0, recoilTime/bulletFreq);
		if(barrelTransform != null) {
			barrelTransform.Translate(recoilDirection*(newRecoil - currentRecoil), Space.Self);
		}
		currentRecoil = newRecoil;
		
		if(isReloading) {
			// Fraction of the reload still left: 1 just after the last shell, falling below 0 when
			// the gun is ready.
			float t = nextShotIn/shotFreq;
			if(t < 0) {
				reloading.HideReloading();
				SoundManager.PlaySound("heavy_mortar_ready", 1f);
				isReloading = false;
			}
			else {
				reloading.SetProgress(t);
			}
		}
	}
	
	public override void AutoShoot() {
	    SetRandomTarget();
		ammo = maxAmmo;
	}
	
	public override void SpawnBullet() {
		MortarGunBullet b = (MortarGunBullet)bullets.Obtain();
		b.killIfOffscreen = false;
		
		Vector3 pos = flash.position;
		pos.z = UnitSpawner.UNIT_Z;
		
		pos.x = targetV3.x;
		// The shell starts one screen height straight above its target and falls down onto it.
		pos.y = targetV3.y + ScreenInfo.Height;
		b.SetOriginAndRot(pos, Quaternion.identity);
		
		if(target != null) {
			b.SetTarget(target);
		}
		else {
			b.SetTarget(targetV3);
		}
		
		b.direction = Vector3.down;
		SoundManager.PlaySound(fireSound, UnityEngine.Random.Range(0.8f, 1.2f));
		
		// play mortar gun bullet sound
		SoundManager.PlaySound("mortar_gun_bullet", UnityEngine.Random.Range(0.8f, 1.2f),0.9f);
	}
	
	public override void Shoot(bool withBullet) {
		base.Shoot(withBullet);
		ammo--;
		if(ammo <= 0) {
			ClearTarget();
			nextShotIn = shotFreq;
			isReloading = true;
			reloading.ShowReloading();
		}
		else {
			SetRandomTarget();
			nextShotIn = bulletFreq;
		}
	}
	
	public override void _SetTarget(Vector3 v3) {
		base._SetTarget(v3);
	}
	
	protected override void UpdateTargeting() {
		targeting = false;
	}
	
	protected override void UpdateRotation() {
	}
	
	protected override void UpdateShot() {
		if(nextShotIn <= 0) {
			Shoot();
		}
	}
		
	public void SetRandomTarget() {
		tgt = transform.position;
		// Points lie in the middle third of the screen on each axis: a width of 900 gives x
		// between -300 and 300.
		tgt.x = UnityEngine.Random.Range(-ScreenInfo.Width/3f, ScreenInfo.Width/3f);
		tgt.y = UnityEngine.Random.Range(-ScreenInfo.Height/3f, ScreenInfo.Height/3f);
		tgt.z = UnitSpawner.UNIT_Z;
		SetTarget(tgt);
	}
	
	public override void SetItemParams(ShopItem it) {
		base.SetItemParams(it);
		maxAmmo = 10;
		ammo = 0;
	}
	
	/// <summary>
	/// Only when the burst is spent and the reload has run out.
	/// </summary>
	public override bool CanAutoShoot {
		get {
			return ammo <= 0 && nextShotIn <= 0;
		}
	}
	
	public override void InitSounds() {
		fireSound = "mortar_gun_fire";
		hitSound = "mortar_gun_hit";
	}
	
}
