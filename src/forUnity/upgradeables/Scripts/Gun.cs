/*
 * Drives a bunker weapon that swings around the bunker base toward a target and fires pooled
 * bullets at a fixed interval. Start reads damage, fire rate and radius from the player's item for
 * this slot, then builds the muzzle effect cache, picks sounds and fills the bullet pool.
 * SetTarget stores the target and starts a timed swing in UpdateTargeting. Once the swing ends,
 * Update follows the target each frame and fires whenever the nextShotIn countdown runs out. The
 * barrel kicks back on each shot and eases back during the cooldown, and ClearTarget stops firing
 * and removes any kick that remains.
 */
using UnityEngine;
using System;

public class Gun : MonoBehaviour {
	
	public Transform bunkerBase;
	public Crosshair crosshair;
	public PackedSprite barrel;
	public Vector3 recoilDirection;
	/// <summary>
	/// Countdown in seconds to the next shot; Update lowers it every unpaused frame even with no
	/// target, so it can sit below zero and the first shot after a swing then fires at once.
	/// </summary>
	public float nextShotIn; 
	public float shotFreq = 0.3f;
	public int damageInfantry = 3;
	public int damageVehicle = 3;
	public float dmgRadius;
	/// <summary>
	/// Full barrel kick along recoilDirection; currentRecoil holds how much of it the barrel is
	/// displaced by right now.
	/// </summary>
	protected float recoilAmount = -10f;
	
	public Transform flash;
	public ParticleSystem shotPrefab;
	public Bullet bulletPrefab;
	public ManagedSpritePool<Bullet> bullets;
	
	public Transform target;
	public Vector3 targetV3;
	public bool targetV3isSet = false;
	public BaseUnit targetUnit;
	public SlotEnum slot;
	public Reloading reloading;
	public Transform bulletHolder;
	
	protected float prevAngle;
	protected float currentAngle;
	protected float startAngle;
	protected float targetAngle;
	protected float targetTime;
	protected bool targeting;
	
	protected float currentRecoil;
	protected float recoilTime;
	
	protected CacheWithPrefab<ParticleSystem> shots;
	
	protected Transform barrelTransform;
	
	protected ShopItem item;
	protected int itemLevel = 0;
	protected bool paused;
	
	// sound stuff
	protected SpriteManager spriteManagerForBullets;
	protected string fireSound = null;
	protected string hitSound = null;
	
	/// <summary>
	/// The order matters: SetItemParams sets shotFreq, damage and radius before InitShots sizes its
	/// cache and InitBullets copies them, and InitSounds may replace bulletPrefab before the pool
	/// is filled from it.
	/// </summary>
	protected virtual void Start() {
		spriteManagerForBullets = UnitFactory.BunkerSM;
		SetItemParams();
		InitShots();
		InitSounds();
		InitBullets();
		if(barrel != null) {
			barrelTransform = barrel.transform;
		}
	}
	
	
	protected virtual void InitShots() {
		if(shotPrefab == null) {
			return;
		}
		// Enough muzzle effects to cover 1.5 seconds of firing, at least three: shotFreq 0.3 gives
		// 5, and shotFreq 1 gives 2, which is raised to 3.
		int shotCount = Mathf.CeilToInt(1.5f / shotFreq);
		shotCount = Mathf.Max(shotCount, 3);
		shots = new CacheWithPrefab<ParticleSystem>(shotCount);
		shots.SetPrefab(shotPrefab);
		shots.Fill();
		foreach(ParticleSystem shot in shots) {
			shot.transform.position = flash.position;
			shot.transform.RotateAroundLocal(Vector3.forward, flash.localRotation.z);			
			shot.transform.parent = flash;
			Func.SetLayerRecursively(shot.gameObject, gameObject.layer);
			shot.Stop();
		}
	}
	
	protected virtual void InitBullets() {
		if(bulletPrefab == null) {
			return;
		}
		bullets = new ManagedSpritePool<Bullet>(20);
		bullets.SetSpriteManager(spriteManagerForBullets);
		bullets.SetPrefab(bulletPrefab);
		bullets.SetParent(bulletHolder != null ? bulletHolder : bunkerBase);
		bullets.Fill();
		
		foreach(Bullet b in bullets) {
			b.gameObject.layer = gameObject.layer;
			b.SetParentPool(bullets);
			b.SetDamage(damageInfantry, damageVehicle);
			b.SetRadius(dmgRadius);
			b.hitSound = hitSound;
		}
	}
	
	public void RefreshBullets() {
		foreach(Bullet b in bullets) {
			b.SetLayer(gameObject.layer);
			b.SetParentPool(bullets);
			b.SetDamage(damageInfantry, damageVehicle);
			b.SetRadius(dmgRadius);
			b.hitSound = hitSound;
		}
	}
	
	protected virtual void Update() {
		if(paused) {
			return;
		}
		nextShotIn -= Time.deltaTime;
		// While the swing from _SetTarget runs, the gun neither tracks nor shoots.
		if(targeting) {
			UpdateTargeting();
		}
		else if(targetV3isSet) {
			UpdateRotation();
			UpdateShot();
		}
	}
	
	public virtual void Pause() {
		paused = true;
		if(shots != null) {
			foreach(ParticleSystem s in shots) {
			}
		}
		if(bullets != null && bullets.Parent != null) {
			Bullet[] bullets = this.bullets.Parent.GetComponentsInChildren<Bullet>();			
			foreach(Bullet b in bullets) {
				b.Pause();
			}
		}
		if(crosshair != null) {
			crosshair.Pause();
		}
	}
	
	public virtual void Unpause() {
		paused = false;
		if(shots != null) {
			foreach(ParticleSystem s in shots) {
			}
		}
		if(bullets != null && bullets.Parent != null) {
			Bullet[] bullets = this.bullets.Parent.GetComponentsInChildren<Bullet>();
			foreach(Bullet b in bullets) {
				b.Unpause();
			}
		}
		if(crosshair != null) {
			crosshair.Unpause();
		}
	}
	
	public virtual void SetSpriteManagerForBullets(SpriteManager manager) {
		spriteManagerForBullets = manager;
	}
	
	public virtual void SetSpriteManager(SpriteManager manager) {
		SMUtils.SetManager(gameObject.GetComponent<PackedSprite>(), manager);
		if(barrel != null) {
			SMUtils.SetManager(barrel, manager);	
		}
		SetSpriteManagerForBullets(manager);
	}
	
	public virtual void AutoShoot() {
	}

	public virtual void SetTarget(Transform newTarget) {
		target = newTarget;
		targetUnit = newTarget.GetComponent<BaseUnit>();
		targetV3 = newTarget.position;
		targetV3isSet = true;
		
		_SetTarget(targetV3);
	}
	
	public virtual void SetTarget(Vector3 newTarget) {
		target = null;
		targetUnit = null;
		targetV3 = newTarget;
		targetV3isSet = true;
		
		_SetTarget(targetV3);
	}
	
	
	/// <summary>
	/// Vector3.Angle gives the unsigned angle, 0 to 180, between straight up and the flattened
	/// direction, and the sign is flipped for targets right of the base: 100 right and 100 up gives
	/// 45, stored as -45. The swing then restarts from currentAngle.
	/// </summary>
	public virtual void _SetTarget(Vector3 v3) {
		Vector3 tmp = v3;
		tmp = tmp - bunkerBase.position;
		tmp.z = 0;
		tmp.Normalize();
		targetAngle = Vector3.Angle(Vector3.up, tmp);

		if(v3.x > bunkerBase.position.x) {
			targetAngle = -targetAngle;
		}
		startAngle = currentAngle;
		targetTime = 0f;
		targeting = true;		
	}
	
	public virtual void Shoot() {
		Shoot(true);
	}
	
	public virtual void Shoot(bool withBullet) {	
		if(withBullet) {
			SpawnBullet();
		}
		
		if(barrelTransform != null) {
			// Moves the barrel by the gap between full kick and its current offset, so it lands at
			// full kick even if the last kick had not eased back: recoilAmount -10 with
			// currentRecoil -4 moves it by -6.
			barrelTransform.Translate(recoilDirection*(recoilAmount - currentRecoil), Space.Self);
		}

		recoilTime = 0f;
		currentRecoil = recoilAmount;
		
		if(shots != null) {
			ParticleSystem s = shots.Obtain();
			s.Play();
		}
	}
	
	public virtual void SpawnBullet() {
		Bullet b = bullets.Obtain();
		b.SetGun(this);

		SMUtils.SetManager(b.sprite, spriteManagerForBullets);
		
		Vector3 flashPos = flash.position;
		flashPos.z = 0;
		if(barrel != null) {
			b.SetOriginAndRot(flash.position, Quaternion.identity);			
		}
		else {
			flashPos = bunkerBase.position;
			b.SetOriginAndRot(flashPos, Quaternion.identity);			
		}
				
		// Turns the bullet about the bunker base by the gun angle plus up to half a degree of
		// random spread; without a barrel it is then pushed 30 units along its own up axis, away
		// from the base.
		b.transform.RotateAround(bunkerBase.position, Vector3.forward, currentAngle + UnityEngine.Random.Range(-0.5f, 0.5f));
		
		if(barrel == null) {
			b.transform.Translate(0f, 30f, 0f);
		}
		
		if(target != null) {
			b.SetTarget(target);
		}
		else {
			b.SetTarget(targetV3);
		}
		
		SoundManager.PlaySound(fireSound, UnityEngine.Random.Range(0.8f, 1.2f));
	}
	
	/// <summary>
	/// Borrows a pooled bullet only to read its hit effect prefab, deactivates it again and plays a
	/// new copy of that effect at pos.
	/// </summary>
	public virtual void SpawnBulletHit(Vector3 pos) {
		Bullet b = bullets.Obtain();
		ParticleSystem part = (ParticleSystem)GameObject.Instantiate(b.bulletHitPrefab);
		part.gameObject.layer = gameObject.layer;
		b.Deactivate();
		part.transform.position = pos;
		part.Play();
	}
	
	protected virtual void UpdateShot() {
		if(nextShotIn <= 0) {
			nextShotIn = shotFreq;
			Shoot();
		}
		else {
			recoilTime+= Time.deltaTime;
			// Eases the kick back to zero over one shot interval and moves the barrel only by the
			// change since the last frame: with shotFreq 0.3, 0.15 s after a shot the offset is -5
			// of -10.
			float newRecoil = Mathf.Lerp(recoilAmount, 0, recoilTime/shotFreq);
			if(barrelTransform != null) {
				barrelTransform.Translate(recoilDirection*(newRecoil - currentRecoil), Space.Self);
			}
			currentRecoil = newRecoil;
		}
	}

	protected virtual void UpdateTargeting() {		
		targetTime += Time.deltaTime;
		prevAngle = currentAngle;
		// When the swing time is up the gun snaps to the exact target angle, so the lerp never has
		// to reach 1.
		if(targetTime > Crosshair.targetingTime) {
			targeting = false;
			transform.RotateAround(bunkerBase.position, Vector3.forward, targetAngle - currentAngle);
			currentAngle = targetAngle;
		}
		else {
			float tmpAngle = Mathf.Lerp(startAngle, targetAngle, targetTime/Crosshair.targetingTime);
			transform.RotateAround(bunkerBase.position, Vector3.forward, tmpAngle - currentAngle);
			currentAngle = tmpAngle;
		}
	}
	
	protected virtual void UpdateRotation() {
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
		transform.RotateAround(bunkerBase.position, Vector3.forward, targetAngle - currentAngle);
		currentAngle = targetAngle;
	}
	
	/// <summary>
	/// Moves the barrel back by whatever kick remains, leaving currentRecoil at zero.
	/// </summary>
	public virtual void ClearTarget() {
		targeting = false;
		target = null;
		targetUnit = null;
		targetV3isSet = false;
		if(barrelTransform != null) {
			barrelTransform.Translate(recoilDirection*(-currentRecoil), Space.Self);
		}
		currentRecoil = 0;
	}
	
	
	
	#region upgradeable info

	public string ItemId {
		get {
			return item.id;
		}
	}

	public ShopItem Item {
		get {
			return item;
		}
	}

	/// <summary>
	/// With no item given, this reads the item equipped in this gun's slot, and a negative level
	/// counts as 0. With no item at all, damage, rate and radius keep their current values.
	/// </summary>
	public virtual void SetItemParams(ShopItem it = null) {
		if(it == null) {
			it = PlayerInfo.GetItem(slot);
		}
		item = it;
		if(item != null) {
			itemLevel = PlayerInfo.GetItemLevel(item.id, slot);		
			if(itemLevel < 0) itemLevel = 0;
			damageInfantry = item.DamageInfAtLevel(itemLevel);
			damageVehicle = item.DamageVehAtLevel(itemLevel);
			shotFreq = item.FireRateAtLevel(itemLevel);
			dmgRadius = item.DamageAreaAtLevel(itemLevel);
		}
	}
	#endregion
	
	public virtual void InitSounds() {
		if(slot == SlotEnum.MACHINE_GUN_L) {
			fireSound = "hmg_l";
			hitSound = null;
		}
		else if(slot == SlotEnum.MACHINE_GUN_C) {
			fireSound = "hmg_c";
			hitSound = null;
		}
		else if(slot == SlotEnum.MACHINE_GUN_R) {
			fireSound = "hmg_r";
			hitSound = null;
		}
		
		if(item != null) {
			// This must run before InitBullets fills the pool, because the pool is built from the
			// replaced prefab.
			if(item.id.StartsWith("anti_vehicle_gun")) {
				fireSound = "rocket_fire";
				hitSound = null;
				bulletPrefab = WeaponPrefabs.Get("bullet_vehicle").GetComponent<Bullet>();
			}
		}
	}
	
	public virtual bool CanAutoShoot {
		get {
			return nextShotIn <= 0;
		}
	}
}
