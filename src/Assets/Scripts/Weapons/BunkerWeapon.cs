/*
 * A bunker-mounted weapon that loads its stats from the player's equipped item for its slot and
 * fires pooled bullets at a target transform. Start picks the bunker sprite manager, loads stats
 * through SetParams, takes the parent as the firing base, and fills a five-bullet pool set up with
 * damage, radius, layer and hit sound. Update counts nextShotIn down unless paused. Shoot fires
 * only once that value reaches zero and then resets it to shotFreq. SetSlot refreshes stats and
 * pushes them into the bullets only when the pool already exists.
 */
using UnityEngine;

public class BunkerWeapon : MonoBehaviour
{
	public ShopItem item;
	
	public Transform bunkerBase;
	public float shotFreq = 1f;
	public float nextShotIn;
	
	public Bullet bulletPrefab;
	public ManagedSpritePool<Bullet> bullets;
	protected SpriteManager spriteManagerForBullets;

	public int damageInfantry = 3;
	public int damageVehicle = 3;
	public float dmgRadius;
	public float customValue;
	
	public Transform target;
	public BaseUnit targetUnit;
	
	public Gun gun;
	
	public SlotEnum slot;

	protected int itemLevel;
	
	protected bool paused = false;
	
	public string fireSound;
	public string hitSound;
	
	protected virtual void Start()
	{
		spriteManagerForBullets = UnitFactory.BunkerSM;
		SetParams();
		// Replaces any inspector value with the parent transform.
		bunkerBase = transform.parent;
		InitBullets();
	}

	
	protected virtual void InitBullets()
	{
		bullets = new ManagedSpritePool<Bullet>(5);
		bullets.SetSpriteManager(UnitFactory.BunkerSM);
		bullets.SetPrefab(bulletPrefab);
		bullets.SetParent(transform);
		bullets.Fill();
		
		foreach (Bullet b in bullets)
		{
			b.SetParentPool(bullets);
			b.SetDamage(damageInfantry, damageVehicle);
			b.SetRadius(dmgRadius);
			b.SetLayer(gameObject.layer);
			b.hitSound = hitSound;
		}
	}

	protected virtual void Update ()
	{
		if (paused)
		{
			return;
		}
		// Keeps falling below zero while idle; the properties below read it.
		nextShotIn -= Time.deltaTime;
	}
	
	public virtual bool Shoot(Transform tgt)
	{
		// Returns false without firing while cooling down or with no target.
		if (nextShotIn > 0f || tgt == null)
		{
			return false;
		}
		SpawnBullet(tgt);
		nextShotIn = shotFreq;
		return true;
	}
	
	public bool CanShoot { get	{ return nextShotIn <= 0f; } }
	public float NextShotIn { get { return Mathf.Max(0f, nextShotIn); } }
	/// <summary>
	/// 0 just after a shot, 1 when ready, and above 1 while idle. For example, shotFreq 2 and
	/// nextShotIn 0.5 give 0.75.
	/// </summary>
	public float NextShotProgress { get { return 1f - nextShotIn / shotFreq; } }
	
	public virtual void SetSpriteManagerForBullets(SpriteManager manager)
	{
		spriteManagerForBullets = manager;
	}
	
	public virtual void SpawnBullet(Transform tgt)
	{
		Bullet b = bullets.Obtain();
		SMUtils.SetManager(b.sprite, spriteManagerForBullets);
		// Order matters: position first, then rotation, then SetTarget, so targetDist is measured
		// from the firing base.
		b.SetOriginAndRot(bunkerBase.position, bunkerBase.rotation);
		b.SetLayer(gameObject.layer);
		Vector3 distUnit = tgt.position - bunkerBase.position;
		distUnit.Normalize();
		// Vector3.Angle is unsigned, from 0 to 180. It is negated for targets on the right because
		// a positive turn about +z swings up toward the left. For example, a target straight right
		// gives 90, becomes -90, and heads along +x.
		float angle = Vector3.Angle(Vector3.up, distUnit);
		if (tgt.position.x > bunkerBase.position.x)
		{
			angle = -angle;
		}
		b.transform.RotateAround(bunkerBase.position, Vector3.forward, angle);
		b.SetTarget(tgt);
		// The second argument varies randomly between 0.8 and 1.2 for each shot.
		SoundManager.PlaySound(fireSound, Random.Range(0.8f, 1.2f));
	}
	
	public void ClearTarget()
	{
		target = null;
		targetUnit = null;
	}
	
	public void Pause()
	{
		paused = true;
		// Reaches only active bullets that are currently children of this object.
		Bullet[] bullets = gameObject.GetComponentsInChildren<Bullet>();
		foreach (Bullet b in bullets)
		{
			b.Pause();
		}
	}
	
	public void Unpause()
	{
		paused = false;
		Bullet[] bullets = gameObject.GetComponentsInChildren<Bullet>();
		foreach (Bullet b in bullets)
		{
			b.Unpause();
		}
	}
	
	public void SetSlot(SlotEnum newSlot)
	{
		slot = newSlot;
		SetParams();
		if (bullets != null)
		{
			foreach (Bullet b in bullets)
			{
				b.SetDamage(damageInfantry, damageVehicle);
				b.SetRadius(dmgRadius);
			}
		}
	}
	
	public void SetParams()
	{
		item = PlayerInfo.GetItem(slot);
		if (item != null)
		{
			itemLevel = PlayerInfo.GetItemLevel(item.id, slot);
			// With no item in the slot, every stat keeps its previous value.
			damageInfantry = item.DamageInfAtLevel(itemLevel);
			damageVehicle = item.DamageVehAtLevel(itemLevel);
			shotFreq = item.FireRateAtLevel(itemLevel);
			dmgRadius = item.DamageAreaAtLevel(itemLevel);
			customValue = item.ValueAtLevel(itemLevel);
		}
	}
}
