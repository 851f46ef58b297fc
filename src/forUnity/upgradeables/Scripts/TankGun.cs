/*
 * An anti-tank gun that fires one aimed shot per AutoShoot and then reloads. AutoShoot locks input
 * and picks the nearest live vehicle within the item's damage radius. The gun swings to that
 * vehicle over aimTime, fires once if it still lives, then shows the Reloading bar until shotFreq
 * passes. With no vehicle in range it flashes the damage area instead. Input unlocks when the
 * reload ends, when the area flash ends, or when the shot finds its target gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankGun : Gun {
	
	public SphereCollider tgCollider;
	private float radius;
	private float sqrRadius;
	
	private bool isChecking;
	private float currentCheckTime;
	
	private bool isReloading;
	
	private bool inputLocked;
	private bool didShot;
	
	private float bulletFreq = 0.5f;
	public PackedSprite areaSprite;
	
	private float aimTime = 1.2f;
	
	protected override void Update() {
		if(paused) {
			return;
		}
		
		if(isChecking) {
		    currentCheckTime += Time.deltaTime;
			// Grows the trigger radius linearly over checkTime: with checkTime 0.1, after 0.05 s
			// it is half of radius.
			tgCollider.radius = Mathf.Min(radius, (currentCheckTime/checkTime)*radius);
			if(currentCheckTime > checkTime) {
				isChecking = false;
				CheckResult();
			}
		}
		
		base.Update();
		
		if(isReloading) {
			float t = nextShotIn/shotFreq;
			if(t < 0) {
				reloading.HideReloading();
				SoundManager.PlaySound("anti_tank_ready", 1f);
				isReloading = false;
				inputLocked = false;
			}
			else {
				reloading.SetProgress(t);
			}
		}
	}
	
	public override void SpawnBullet() {
		Bullet b = bullets.Obtain();
		b.SetGun(this);
		
		SMUtils.SetManager(b.sprite, spriteManagerForBullets);
		
		Vector3 flashPos = flash.position;
		flashPos.z = 0;
		b.SetOriginAndRot(flashPos, transform.rotation);
		b.transform.RotateAround(bunkerBase.position, Vector3.forward, Random.Range(-0.5f, 0.5f));
		b.transform.Translate(Vector3.up*25);
		
		if(target != null) {
			b.SetTarget(target);
		}
		else {
			b.SetTarget(targetV3);
		}
		
		SoundManager.PlaySound(fireSound, UnityEngine.Random.Range(0.8f, 1.2f));
	}
	
	protected override void UpdateTargeting() {
		targetTime += Time.deltaTime;
		prevAngle = currentAngle;
		if(targetTime > aimTime) {
			targeting = false;
			transform.RotateAround(bunkerBase.position, Vector3.forward, targetAngle - currentAngle);
			currentAngle = targetAngle;
		}
		else {
			float tmpAngle = Mathf.Lerp(startAngle, targetAngle, targetTime/aimTime);
			transform.RotateAround(bunkerBase.position, Vector3.forward, tmpAngle - currentAngle);
			currentAngle = tmpAngle;
		}
	}
		
	float checkTime = 0.1f;
	List<Transform> possibleTargets = new List<Transform>();
	public override void AutoShoot() {
		if(inputLocked) {
			return;
		}
		
		inputLocked = true;
		
		CheckResult();
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.gameObject.tag == "Enemy") {
			possibleTargets.Add(other.transform);
		}
	}
	
	void CheckResult() {
		tgCollider.enabled = false;
		// Starting at the squared radius keeps only units strictly inside it. With radius 200, a
		// unit 120 right and 160 up (40000) is left out, while one at 120 and 150 (36900) is kept.
		// Distance is measured in x and y only.
		float minDistSq = sqrRadius;
		Transform minTr = null;
		
		Vector2 currTrSq = new Vector2(transform.position.x, transform.position.y);
		Vector2 tmpVec;
		foreach(BaseUnit u in GameManager.UnitSpawner.unitParent.GetComponentsInChildren<BaseUnit>()) {
			if(u != null && u.Type == UnitTypeEnum.Vehicle && !u.dead) {
				tmpVec = new Vector2(u.transform.position.x - currTrSq.x, u.transform.position.y - currTrSq.y);
				float d = tmpVec.sqrMagnitude;
				if(d < minDistSq) {
					minDistSq = d;
					minTr = u.transform;
				}
			}
		}
		if(minTr != null) {
			SetTarget(minTr);
		}
		else {
			ShowDamageArea();
		}
	}
	
	public void ShowDamageArea() {
		inputLocked = true;
		areaSprite.SetSize(2*radius, 2*radius);
		// Input stays locked until the area has faded in over 0.3 s and out over 0.7 s.
		SMUtils.alphaTo(areaSprite, 0.3f, 1).setOnCompleteHandler((tween) => {
				SMUtils.alphaTo(areaSprite, 0.7f, 0).setOnCompleteHandler((tween2) => {
				    inputLocked = false;
				});
			});
	}
	
	public override void Shoot(bool withBullet) {
		didShot = false;
		if(targetUnit != null && targetUnit.Life > 0 && !targetUnit.dead) {
			base.Shoot(withBullet);
			didShot = true;
		}
		// The target is cleared after every attempt, so the gun stops tracking and waits for the
		// next AutoShoot.
		ClearTarget();
	}
	
	protected override void UpdateShot() {
		if(nextShotIn <= 0) {
			nextShotIn = shotFreq;
			Shoot();
			if(didShot) {
				isReloading = true;
				reloading.ShowReloading();
			}
			else {
				// No shot was fired, so the cooldown is reset to zero instead of starting a
				// reload.
				nextShotIn = 0;
				inputLocked = false;
			}
		}
		else {
			recoilTime+= Time.deltaTime;
			float newRecoil = Mathf.Lerp(recoilAmount, 0, recoilTime/bulletFreq);
			if(barrelTransform != null) {
				barrelTransform.Translate(recoilDirection*(newRecoil - currentRecoil), Space.Self);
			}
			currentRecoil = newRecoil;
		}
	}
	
	public override void SetItemParams(ShopItem it) {
		base.SetItemParams(it);
		// Needs an item, since it reads the item's damage area directly.
		radius = item.DamageAreaAtLevel(itemLevel);
		sqrRadius = radius * radius;
		SMUtils.setAlpha(areaSprite, 0);
		areaSprite.SetSize(2*radius, 2*radius);
	}
	
	public override void InitSounds() {
		fireSound = "tank_gun_fire";
		hitSound = "tank_gun_hit";
	}
}
