/*
 * Moves a pooled projectile along its local up axis toward a transform or a fixed point, shrinks
 * or grows its sprite as it closes in, and resolves the impact. SetTarget records the squared
 * starting distance, and Update compares the current squared distance against it to get a progress
 * value. Hit is triggered by getting close, by not getting closer than the start, or by starting
 * to move away. Without a hit area, Hit damages the tracked unit and returns the bullet to its
 * pool. With a hit area, Hit enables the sphere collider, OnTriggerEnter gathers colliders for
 * checkLimit seconds, and HitArea damages those in range before freeing the bullet.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bullet : MonoBehaviour, Poolable
{
	public ParticleSystem bulletHitPrefab;
	public float speed = 10f;
	public PackedSprite sprite;
	public SphereCollider hitArea;
	public float checkLimit;
	
	public int damageInfantry = 5;
	public int damageVehicle = 5;
	
	public string source = System.String.Empty;
	public Vector3 direction = Vector3.up;
	
	public float startScale = 1f;
	public float midScale = 1f;
	public float endScale = 1f;
	
	public bool killIfOffscreen = true;
	protected float visibilityBorder = 100f;

	public ParticleSystem bulletHit;
	
	public string hitSound;
	
	protected float dist;
	/// <summary>
	/// Squared x/y distance from the launch point to the target, captured in SetTarget. It is the
	/// denominator of progress in Update, so progress starts near 1 and falls toward 0 at the
	/// target.
	/// </summary>
	protected float targetDist;
	
	protected Gun gun;

	protected ManagedSpritePool<Bullet> pool;
	
	protected Transform target;
	protected Vector3 targetV3 = new Vector3();
	/// <summary>
	/// Gates all distance, scaling and hit checks in Update. Every release path clears it.
	/// </summary>
	protected bool targetV3isSet = false;
	
	protected BaseUnit targetUnit;
	
	protected float checkTime = 0;
	
	protected Vector2 tmpDist = new Vector2();
	
	/// <summary>
	/// Filled by OnTriggerEnter and filtered by tag and radius in HitArea. Cleared in Start and on
	/// every retarget.
	/// </summary>
	protected List<Transform> possibleTargets = new List<Transform>();
	
	/// <summary>
	/// Large sentinel so that the first progress comparison in Update can never count as moving
	/// away.
	/// </summary>
	protected float lastProgress = 99999f;
	
	protected bool paused = false;
	
	protected Transform tr;
	
	// Use this for initialization
	public virtual void Start ()
	{		
		// A hit effect already assigned in the inspector is reused; otherwise the bullet gets its
		// own copy of the prefab.
		if (bulletHit == null)
		{
			bulletHit = (ParticleSystem)Instantiate(bulletHitPrefab);
		}
		Func.SetLayerRecursively(bulletHit.gameObject, sprite.manager.gameObject.layer);
		bulletHit.Stop();
		if (hitArea != null)
		{
			// The trigger stays off until Hit, so OnTriggerEnter only collects targets during the
			// blast window.
			hitArea.enabled = false;
		}
		possibleTargets.Clear();
		tr = transform;
		lastProgress = 99999f;
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
		if (paused)
		{
			return;
		}
		// While the blast collider is on, the bullet stops moving and only waits checkLimit
		// seconds for triggers to accumulate before HitArea applies damage.
		if (hitArea != null && hitArea.enabled)
		{
			checkTime += Time.deltaTime;
			if (checkTime >= checkLimit)
			{
				HitArea();
			}
			return;
		}
		
		// Translate works in local space, so the rotation set by the shooter decides the heading;
		// speed is multiplied by 100 units per second.
		tr.Translate(direction * speed * 100f * Time.deltaTime);
		
		if (target != null)
		{
			// A moving target is re-read every frame, but targetDist keeps the value measured at
			// launch.
			targetV3 = target.position;
		}
		if (targetV3isSet)
		{
			tmpDist.Set(targetV3.x - tr.position.x, targetV3.y - tr.position.y);
			dist = tmpDist.sqrMagnitude;
			// Both values are squared, so progress 0.5 is reached at about 0.71 of the linear
			// distance. For example, progress 0.75 gives Lerp(midScale, startScale, 0.5).
			float progress = dist / targetDist;
			if (progress <= 0.5f)
			{
				sprite.Scale = Mathf.Lerp(endScale, midScale, progress * 2);
			}
			else
			{
				sprite.Scale = Mathf.Lerp(midScale, startScale, (progress - 0.5f) * 2);
			}
			// Squared thresholds: 500 is about 22.4 units for direct bullets, and 5 is about 2.2
			// units for explosive ones.
			int limit = hitArea == null ? 500 : 5;
			// progress >= 1 catches a bullet that is no closer than at launch. progress >
			// lastProgress catches one that has passed the target and is now receding.
			if (dist < limit || progress >= 1f || progress > lastProgress)
			{
				Hit();
			}
			lastProgress = progress;
		}
		// Offscreen bullets go back to the pool without a hit effect, and their target state is
		// cleared.
		if (killIfOffscreen && !GameManager.IsOnScreen(tr.position, visibilityBorder))
		{
			if (pool != null)
			{
				pool.Free(this);
			}
			targetUnit = null;
			target = null;
			targetV3isSet = false;
		}
	}

	public virtual void SetLayer(int layer)
	{
		Func.SetLayerRecursively(gameObject, layer);
		if (bulletHit != null)
		{
			Func.SetLayerRecursively(bulletHit.gameObject, layer);
		}
	}
	
	public virtual void Hit()
	{
		Vector3 newPos = transform.position;
		// Depth is reduced by 140 but never below 100. For example, z 300 becomes 160, and z 200
		// becomes 100.
		newPos.z = Mathf.Max(100f, newPos.z - 140f);
		bulletHit.transform.position = newPos;
		bulletHit.Play();

		SoundManager.PlaySound(hitSound, 1f);
		
		// For explosive bullets, Hit only arms the collider and restarts the timer. Damage and
		// release wait for HitArea.
		if (hitArea != null)
		{
			hitArea.enabled = true;
			checkTime = 0;
		}
		else
		{
			if (targetUnit != null)
			{
				// Only the Infantry type gets damageInfantry; every other type gets damageVehicle.
				if (targetUnit.Type == UnitTypeEnum.Infantry)
				{
					targetUnit.Hit(damageInfantry, gun, this);
				}
				else
				{
					targetUnit.Hit(damageVehicle, gun, this);
				}
				
				if (gun != null)
				{
					// If the hit killed or disabled the unit, and the gun's crosshair is still
					// locked on it, the lock is dropped.
					if (!targetUnit.enabled || targetUnit.dead)
					{
						if (gun.crosshair.targetUnit == targetUnit)
						{
							gun.crosshair.ClearTarget();
						}
					}
				}
			}			
			if (pool != null)
			{
				pool.Free(this);
			}
			// Cleared so that a reused instance carries no stale target into its next shot.
			targetUnit = null;
			target = null;
			targetV3isSet = false;
		}
	}
	
	public virtual void HitArea()
	{
		// Only the first four infantry entries found in list order are damaged, while vehicles are
		// not capped. A transform listed twice is hit twice and counted twice.
		int infKills = 0;
		for (int i = 0; i < possibleTargets.Count; i++)
		{
			if (possibleTargets[i].tag == "Enemy")
			{
				// Range is the 3D distance between centers, compared with the collider radius.
				if (Vector3.Distance(transform.position, possibleTargets[i].position) <= hitArea.radius)
				{
					BaseUnit enemy = possibleTargets[i].GetComponent<BaseUnit>();
					if (enemy.parent == null)
					{
						if (enemy.Type == UnitTypeEnum.Infantry)
						{
							if (infKills < 4)
							{
								enemy.Hit(damageInfantry, gun, this);
							}
							infKills++;
						}
						else
						{
							enemy.Hit(damageVehicle, gun, this);
						}
						if (gun != null)
						{
							if (!enemy.enabled || enemy.dead)
							{
								if (gun.crosshair.targetUnit == enemy)
								{
									gun.crosshair.ClearTarget();
								}
							}
						}
					}
				}
			}
		}
		
		// The collider is turned off before release so the next use starts with no blast pending.
		hitArea.enabled = false;
		
		if (pool != null)
		{
			pool.Free(this);
		}

		targetUnit = null;
		target = null;
		targetV3isSet = false;
	}
	
	public bool IsExplosive
	{
		get { return hitArea != null; }
	}
	
	void OnTriggerEnter(Collider coll)
	{
		// Every touching collider is recorded without checks; HitArea does the filtering.
		possibleTargets.Add(coll.transform);
	}

	public virtual void SetOriginAndRot(Vector3 origin, Quaternion rot)
	{
		transform.position = origin;
		transform.rotation = rot;
		gameObject.active = true;
	}
	
	/// <summary>
	/// Measures targetDist from the current position, so it must follow SetOriginAndRot. With null,
	/// only target is cleared; targetUnit and any fixed-point state stay as they were.
	/// </summary>
	public virtual void SetTarget(Transform tgt)
	{
		target = tgt;
		if (tgt != null)
		{
			targetV3 = target.position;
			targetV3isSet = true;
			dist = 0f;
			tmpDist.Set(targetV3.x - transform.position.x, targetV3.y - transform.position.y);
			targetDist = tmpDist.sqrMagnitude;
			
			BaseUnit baseUnit = tgt.GetComponent<BaseUnit>();
			targetUnit = baseUnit;
		}
		possibleTargets.Clear();
		lastProgress = 99999f;
	}
	
	/// <summary>
	/// Clears targetUnit, so a direct Hit damages nothing. Explosive bullets still deal damage
	/// through HitArea.
	/// </summary>
	public virtual void SetTarget(Vector3 tgt)
	{
		targetV3 = tgt;
		targetV3isSet = true;
		dist = 0f;
		tmpDist.Set(targetV3.x - transform.position.x, targetV3.y - transform.position.y);
		targetDist = tmpDist.sqrMagnitude;
		target = null;
		targetUnit = null;
		possibleTargets.Clear();
		lastProgress = 99999f;
	}
	
	public void SetRadius(float val)
	{
		if (hitArea != null)
		{
			hitArea.radius = val;
		}
	}
	
	public void SetGun(Gun g)
	{
		gun = g;
	}
	
	public void SetParentPool(ManagedSpritePool<Bullet> pl)
	{
		pool = pl;
	}
	
	public void SetDamage(int dmgInf, int dmgVeh)
	{
		damageInfantry = dmgInf;
		damageVehicle = dmgVeh;
		// Also resets the heading to local up, which the shooter's rotation then points at the
		// target.
		direction = Vector3.up;
	}
	
	public void Pause()
	{
		paused = true;
	}
	
	public void Unpause()
	{
		paused = false;
	}
	
	
	public void Activate()
	{
		gameObject.SetActiveRecursively(true);
		// Disabling the collider here makes a reused bullet fly again instead of waiting out a
		// previous blast.
		if (hitArea != null)
		{
			hitArea.enabled = false;
		}
	}
	
	public void Deactivate()
	{
		gameObject.SetActiveRecursively(false);
	}
}
