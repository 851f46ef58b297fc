using UnityEngine;

/// <summary>
/// Base class for all game units.
/// </summary>
public class BaseUnit : MonoBehaviour {
	/// <summary>
	/// Animation names for moving units
	/// </summary>
	public string[] animMove;

	/// <summary>
	/// Animation names for units, which can shoot
	/// </summary>
	public string[] animShoot;

	/// <summary>
	/// Animation names for unit death
	/// </summary>
	public string[] animDeath;

	/// <summary>
	/// Use this flag to avoid hitting the object multiple times.
	/// </summary>
	public bool dead = false;

	// Unity cached transform property
	public Transform trans;

	/// <summary>
	/// Object scale, used as a max scale value.
	/// </summary>
	protected Vector3 baseScale;

	/// <summary>
	/// Original Width of this unit.
	/// </summary>
	protected float baseW;

	/// <summary>
	/// Original Height of this unit.
	/// </summary>
	protected float baseH;

	/// <summary>
	/// Life points remaining
	/// </summary>
	protected int life;

	public Vector3 moveVector;

	/// <summary>
	/// Speed of this unit
	/// </summary>
	protected float speed;

	/// <summary>
	/// Tmp vector to avoid garbage
	/// </summary>
	protected Vector2 tmpVec = new Vector2();
	protected Vector3 tmpVec3 = new Vector3();

	/// <summary>
	/// Spawn related vars
	/// </summary>
	public float minScale = 0.8f, maxScale = 1.2f;

	/// <summary>
	/// Time after dying when object will be removed from the game
	/// </summary>
	protected float fadeAfterDeathTime = 5f;


	/// <summary>
	/// Reference to the sprite component
	/// </summary>
	public PackedSprite sprite;

	/// <summary>
	/// Color vars
	/// </summary>
	protected Color startCol = new Color();
	protected Color targetCol = new Color();
	protected Color tmpCol = new Color();

	/// <summary>
	/// Reference to the effect, which will be enabled when unit is dead
	/// </summary>
	public ParticleSystem deathEffectPrefab;

	/// <summary>
	/// Reference to the effect, which will be enabled when unit is at 66% life
	/// </summary>
	public ParticleSystem smokeEffectPrefab;

	/// <summary>
	/// Reference to the effect, which will be enabled when unit is at 33% life
	/// </summary>
	public ParticleSystem fireEffectPrefab;

	/// <summary>
	/// Effect, which will be shown at moving units
	/// </summary>
	public ParticleSystem dustEffectPrefab;

	/// <summary>
	/// If unit is a sigle member of some group, it have a reference to it
	/// </summary>
	public BaseUnit parent = null;

	/// <summary>
	/// Time until next shot
	/// </summary>
	protected float nextShotIn = 0;

	/// <summary>
	/// Time, which is passed after death (for calculating transition progress)
	/// </summary>
	protected float fadingTime = 0;

	/// <summary>
	/// True, if unit is changing alpha to 0, which will cause its deactivation
	/// </summary>
	protected bool fadingAfterDeath = false;

	/// <summary>
	/// True, if death animation is started
	/// </summary>
	protected bool deathAnimStarted = false;

	/// <summary>
	/// Time until death, if is no 0, animation won't be played
	/// </summary>
	protected float deathAnimIn = -1;

	/// <summary>
	/// True, if debug info are printing
	/// </summary>
	public bool debugActivity = false;

	/// <summary>
	/// Death effect instance
	/// </summary>
	protected ParticleSystem deathEffect;

	/// <summary>
	/// Smoke damage effect instance
	/// </summary>
	protected ParticleSystem smokeEffect;

	/// <summary>
	/// Fire damage effect instance
	/// </summary>
	protected ParticleSystem fireEffect;

	/// <summary>
	/// Dust movement effect instance
	/// </summary>
	protected ParticleSystem dustEffect;

	/// <summary>
	/// Is smoke effect active
	/// </summary>
	protected bool smokeActive = false;

	/// <summary>
	/// Is fire effect active
	/// </summary>
	protected bool fireActive = false;

	/// <summary>
	/// Delayed hit handling
	/// </summary>
	protected int goldMedalChance = -1;
	protected int silverMedalChance = -1;
	protected int bronzeMedalChance = -1;
	protected bool delayedHit = false;
	protected float delayedDamageTime = -1;
	protected int delayedDamage = 0;

	/// <summary>
	/// True, if all activities were paused
	/// </summary>
	protected bool paused = false;

	/// <summary>
	/// Sprite Manager for cache management
	/// </summary>
	public static SpriteManager spriteManager;

	/// <summary>
	/// Str name of the current played anim
	/// </summary>
	public string currentAnim = null;

	/// <summary>
	/// Direction the object will be pushed after death
	/// </summary>
	protected Vector2 explodeVector = new Vector2();
	protected float explodeRotation = 0f;
	protected float explodeLength = 0f;
	protected float explodeTime = -1f;

	public UnitNameEnum typeName;
	public UnitType prototype;
	/// <summary>
	/// Type of activity of this unit
	/// </summary>
	public BaseUnitActivity activity;
	public bool isGroup;
	public bool isSpawning;
	public UnitExploder unitExploder;
	protected bool smokeEnabled;
	protected bool fireEnabled;
	protected bool dustEnabled;
	protected int hitsToNextRicochet;
	/// <summary>
	/// Equality and hashing use only this id; see Equals.
	/// </summary>
	public int id = -1;
	/// <summary>
	/// Tint applied when a FlameGun kills the unit; such kills skip the infantry blast push in Die.
	/// </summary>
	public static UnityEngine.Color burntColor = new Color(0.2f, 0.2f, 0.2f);
	
	/// <summary>
	/// The sprite manager is static, so only the first unit to wake looks up the "UnitsSM" object
	/// and every later unit shares it.
	/// </summary>
	void Awake() {
		if(spriteManager == null) {
			spriteManager = GameObject.Find("UnitsSM").GetComponent<SpriteManager>();
		}
	}


	/// <summary>
	/// Assign references.
	/// </summary>
	protected virtual void Start() {
		trans = transform;

		sprite = GetComponent<PackedSprite>();
		if(sprite != null) {
			startCol = sprite.color;
		}

		if(deathEffectPrefab != null) {
			deathEffect = (ParticleSystem)Instantiate(deathEffectPrefab);
			deathEffect.Stop();
		}

		// Each effect is placed on the unit and parented so it follows it, then shifted along z:
		// dust by +40, smoke and fire by -40. This keeps dust and damage effects on opposite depth
		// sides of the sprite.
		if(dustEffectPrefab != null) {
			dustEffect = (ParticleSystem)Instantiate(dustEffectPrefab);
			dustEffect.transform.position = transform.position;
			dustEffect.transform.parent = transform;
			tmpVec3 = dustEffect.transform.position;
			tmpVec3.z += 40f;
			dustEffect.transform.position = tmpVec3;
			dustEffect.Stop();
		}

		if(smokeEffectPrefab != null) {
			smokeEffect = (ParticleSystem)Instantiate(smokeEffectPrefab);
			smokeEffect.transform.position = transform.position;
			smokeEffect.transform.parent = transform;
			tmpVec3 = smokeEffect.transform.position;
			tmpVec3.z -= 40f;
			smokeEffect.transform.position = tmpVec3;
			smokeEffect.Stop();
		}

		if(fireEffectPrefab != null) {
			fireEffect = (ParticleSystem)Instantiate(fireEffectPrefab);
			fireEffect.transform.position = transform.position;
			fireEffect.transform.parent = transform;
			tmpVec3 = fireEffect.transform.position;
			tmpVec3.z -= 40f;
			fireEffect.transform.position = tmpVec3;
			fireEffect.Stop();
		}

		if(unitExploder == null) {
			unitExploder = GetComponent<UnitExploder>();
		}

		// Only standalone units switch their collider on here; group members keep whatever state
		// they already have.
		if(parent == null) {
			collider.enabled = true;
		}

		baseScale = transform.localScale;

		baseW = sprite.width;
		baseH = sprite.height;

		// The prototype must be loaded before InitActivity, which switches on prototype.activity.
		prototype = UnitFactory.types[typeName];

		if(unitExploder != null) {
			unitExploder.SetParams();
		}

		if(activity == null) {
			InitActivity();
		}
	}

	public virtual void InitActivity() {
		// An existing activity is kept. Only a standalone unit resets it, since group members
		// don't run their own activity in Update.
		if(activity != null) {
			if(parent == null) {
				activity.Reset();
			}
			return;
		}
		
		switch(prototype.activity) {
		case UnitActivityEnum.Moving:
			activity = new MovingActivity(this);
			break;
			
		case UnitActivityEnum.Shooting:
			activity = new ShootingActivity(this);
			break;
			
		case UnitActivityEnum.MovingAndShooting:
			activity = new MovingAndShootingActivity(this);
			break;

		case UnitActivityEnum.Kamikaze:
			activity = new KamikazeActivity(this);
			break;

		case UnitActivityEnum.Truck:
			activity = new TruckActivity(this);
			break;
		}
	}


	/// <summary>
	/// Unit behaviour
	/// </summary>
	protected virtual void Update() {
		// A dead group member stays paused until its group no longer lists it, then resumes itself
		// so its fade can run.
		if(paused) {
			if(dead && parent != null) {
				UnitGroup group = parent as UnitGroup;
				if(!group.members.Contains(this)) {
					Unpause();
				}
			}
			return;
		}

		if(fadingAfterDeath) {
			fadingTime += Time.deltaTime;
			// Fade progress example: 2.5 s into a 5 s fade gives prg 0.5, halfway between the
			// start and target colours. Past 1, the unit is deactivated.
			float prg = fadingTime/fadeAfterDeathTime;
			if(prg > 1) {
				fadingAfterDeath = false;
				SetActive(false);
			} else {
				// targetCol keeps the sprite's RGB with alpha 0, so in practice only alpha
				// changes.
				tmpCol.r = startCol.r * (1-prg) + targetCol.r * prg;
				tmpCol.g = startCol.g * (1-prg) + targetCol.g * prg;
				tmpCol.b = startCol.b * (1-prg) + targetCol.b * prg;
				tmpCol.a = startCol.a * (1-prg) + targetCol.a * prg;

				sprite.SetColor(tmpCol);
			}
			return;
		} 
		// Die sets deathAnimIn to 0.01, so the death animation starts about 10 ms after death.
		// After that, DeathAnim is called every frame while dead.
		if(deathAnimIn > 0) {
			deathAnimIn -= Time.deltaTime;
			if(deathAnimIn <= 0) {
				DeathAnim();
			}
		} else if(dead && deathAnimStarted) {
			DeathAnim();
		}
		
		// Dead units stop here: no activity, dust or delayed damage.
		if(dead) {
			return;
		}

		// Group members don't run their own activity, but dust still follows activity.isMoving.
		if(parent == null) {
			activity.Update();
		}

		if(activity.isMoving) {
			if(dustEffect != null && !dustEffect.isPlaying) {
				dustEffect.Play();
			}
		} else {
			if(dustEffect != null && dustEffect.isPlaying) {
				dustEffect.Stop();
			}
		}

		// The pending damage lands once, because Hit clears delayedHit.
		if(delayedHit == true) {
			delayedDamageTime -= Time.deltaTime;
			if(delayedDamageTime <= 0) {
				Hit(delayedDamage, null, null);
			}
		}
	}


	public virtual void UpdateScale() { 
		// Top edge (y = Height/2) maps to 0 and bottom edge to 1, so lower units draw on higher
		// layers. For example, y = 0 gives 0.5, which is layer 499.
		float prg = Mathf.InverseLerp(ScreenInfo.Height/2, -ScreenInfo.Height/2, transform.position.y);
		prg = Mathf.Clamp(prg, 0f, 1f);
		if(sprite.managed) {
			sprite.DrawLayer = (int)(prg * 999f);
		}
	}


	public virtual void FixSize() {
		sprite.Scale = 1f;
		sprite.SetSize(ElementStorage.sizeLookup[typeName].x, ElementStorage.sizeLookup[typeName].y);
	}


	public static bool IsSpawnedInGroups(UnitNameEnum type) {
		switch(type) {
		case UnitNameEnum.SOLDIER_1:
		case UnitNameEnum.AaTruck:
		case UnitNameEnum.AaTruckHeadOn:
		case UnitNameEnum.Sherman:
		case UnitNameEnum.Panther:
		case UnitNameEnum.Artillery:
		case UnitNameEnum.Kamikaze:
		case UnitNameEnum.Jeep:
			return true;
		}
		return false;
	}


	private void OnTriggerEnter(Collider coll) {
		if(activity != null) {
			activity.OnCollisionEnter(coll.gameObject);
		}
	}

	private void OnTriggerExit(Collider coll) {
		if(activity != null) {
			activity.OnCollisionExit(coll.gameObject);
		}
	}

	public virtual int Hit(int damage, Gun gun, Bullet bullet = null) {
		return Hit(damage, gun, bullet, false, 0f, 0f, 0f);
	}

	/// <summary>
	/// Called when enemy unit is hit or shot
	/// </summary>
	/// <param name='damage'>
	/// Damage
	/// </param>
	public virtual int Hit(int damage, Gun gun, Bullet bullet, bool forceExplosion, float explX, float explY, float explRadius) {

		life -= damage;

		// Both thresholds are checked on every hit, and the flags in EnableSmoke and EnableFire
		// make each fire once. With baseLife 100, smoke starts at life 66 or below and fire at 33
		// or below. Life is not clamped and can go negative.
		if(life <= prototype.baseLife * 0.66f) {
			EnableSmoke();
		}

		if(life <= prototype.baseLife * 0.33f) {
			EnableFire();
		}

		// The dead check keeps Die from running a second time.
		if(life <= 0 && !dead) {
			Die(gun, bullet, forceExplosion, explX, explY, explRadius);
		} else {
			if(prototype.type == UnitTypeEnum.Vehicle) {
				if(gun != null && (gun.Item.slot == SlotTypeEnum.SPECIAL_WEAPON || gun.ItemId == "tank_gun")) {
					// Only vehicles hit by special-slot weapons or "tank_gun" count toward a
					// ricochet sound. The count starts at 0, so the first such hit plays one.
					hitsToNextRicochet--;
					if(hitsToNextRicochet <= 0) {
						// Integer Random.Range excludes its upper bound: variant is 1 to 3 and the
						// next count is 3 to 5.
						int variant = Random.Range(1,4);
						SoundManager.PlaySound("ricochet"+variant, UnityEngine.Random.Range(0.8f, 1.2f));
						hitsToNextRicochet = Random.Range(3, 6);
						// These two guns leave the count at 0, so every qualifying hit plays a
						// ricochet.
						if(gun.ItemId == "anti_vehicle_gun" || gun.ItemId == "tank_gun") {
							hitsToNextRicochet = 0;
						}
					}
				}
			}
		}

		// Any hit, direct or delayed, cancels a pending delayed hit.
		delayedHit = false;

		return life;
	}


	/// <summary>
	/// Only one delayed hit is pending at a time; a new call replaces the previous damage and
	/// delay.
	/// </summary>
	public virtual void HitWithDelay(int damage, float delay) {
		delayedHit = true;
		delayedDamage = damage;
		delayedDamageTime = delay;
	}


	public virtual void EnableSmoke() {
		// One-shot: later calls do nothing until Reset clears smokeActive.
		if(smokeActive) {
			return;
		}

		smokeActive = true;

		if(smokeEffect != null) {
			smokeEffect.transform.position = transform.position;
			smokeEffect.transform.parent = transform;
			// Random offset of -10 to 9 units in x and y; the effect is then moved 80 toward
			// negative z.
			smokeEffect.transform.Translate(new Vector3(UnityEngine.Random.Range(-10, 10),  UnityEngine.Random.Range(-10, 10), 0));
			smokeEffect.Play();
			var p = smokeEffect.transform.position;
			p.z -= 80;
			smokeEffect.transform.position = p;
		}
	}

	public virtual void EnableFire() {
		if(fireActive) {
			return;
		}

		// Marking smoke active stops a later EnableSmoke from restarting it, so fire replaces
		// smoke for the rest of this life.
		smokeActive = true;

		if(smokeEffect != null) {
			smokeEffect.Stop();
		}


		fireActive = true;

		if(fireEffect != null) {
			fireEffect.transform.position = transform.position;
			fireEffect.transform.parent = transform;
			fireEffect.transform.Translate(new Vector3(UnityEngine.Random.Range(-10, 10),  UnityEngine.Random.Range(-10, 10), 0));
			fireEffect.Play();
			var p = fireEffect.transform.position;
			p.z -= 80;
			fireEffect.transform.position = p;
		}
	}

	public virtual void Die(Gun gun = null, Bullet bullet = null) {
		Die(gun, bullet, false, 0f, 0f, 0f);
	}

	/// <summary>
	/// Call this function to activate unit's death
	/// </summary>
	public virtual void Die(Gun gun, Bullet bullet, bool forceExplosion, float explX, float explY, float explRadius) {
		// Die runs once per life; Reset clears dead.
		if(dead) return;

		// A flame kill gets the burnt tint and no push. Only infantry inside a group are pushed,
		// and only by explosive bullets or forced explosions.
		if(gun is FlameGun && this.sprite != null) {
			SMUtils.colorTo(this.sprite, 0.5f, burntColor);
		} else if(prototype.type == UnitTypeEnum.Infantry) {
			if(parent != null) {
				if((bullet != null && bullet.IsExplosive) || forceExplosion) {
					if(bullet != null)  {
						explodeVector.Set(transform.position.x - bullet.transform.position.x, transform.position.y - bullet.transform.position.y);
						// Push strength is blast radius over distance, capped at 3 and then scaled
						// by 12. For example, radius 50 at distance 100 gives 0.5, then 6, which
						// means a 12 unit move (vector × length × 2) and a spin of 6 × 0.5..1.2
						// degrees with random sign.
						explodeLength = bullet.hitArea.radius / explodeVector.magnitude;
					}
					else {
						explodeVector.Set(transform.position.x - explX, transform.position.y - explY);
						explodeLength = explRadius / explodeVector.magnitude;
					}
					explodeLength = Mathf.Min(explodeLength, 3);
					explodeVector.Normalize();
					explodeTime = Random.Range(0.7f, 1.2f);
					explodeRotation = Random.Range(0.5f, 1.2f) * (UnityEngine.Random.value > 0.5f ? 1 : -1);


					explodeLength *= 12;
					Go.to(this.transform, explodeTime, new TweenConfig().position(explodeVector*explodeLength*2, true).rotation(new Vector3(0,0, explodeRotation*explodeLength), true).setEaseType(EaseType.CubicOut));
				}
			}
		}

		if(smokeEffect != null) {
			smokeEffect.Stop();
		}
		if(fireEffect != null) {
			fireEffect.Stop();
		}
		if(dustEffect != null) {
			dustEffect.Stop();
		}
		if(deathEffect != null) {
			tmpVec3 = transform.position;
			tmpVec3.z -= 40;
			deathEffect.transform.position = tmpVec3;
			deathEffect.Play();
		}

		if(unitExploder != null) {
			unitExploder.Enable();
		}

		// The collider is switched off so the dead unit stops receiving trigger events.
		dead = true;
		collider.enabled = false;

		GameManager.Killed(this);

		//only start death anim after 10ms passed, so the death anim will be synced
		deathAnimIn = 0.01f;

		if(parent != null) {
			UnitGroup group = parent as UnitGroup;
			if(group != null) {
				group.RemoveMember(this);
			}
		}

		if(prototype.type == UnitTypeEnum.Vehicle) {
			SoundManager.PlaySound("vehicle_explode", UnityEngine.Random.Range(0.8f, 1.2f));
		}
	}


	/// <summary>
	/// Plays random death animation.
	/// </summary>
	public virtual void DeathAnim() {
		string anim = RandomDeathAnim();

		// Returning while a "Death..." animation plays lets Update call this every frame without
		// restarting it.
		if(sprite != null && sprite.GetCurAnim() != null) {
			if(sprite.GetCurAnim().name.StartsWith("Death")) {
				return;
			}
		}

		// With no death animations, AnimDeathCompleted is never reached, so the unit neither fades
		// nor deactivates.
		if(anim != null) {
			if(prototype.type == UnitTypeEnum.Vehicle) {
				// Smoke and fire are unparented so they stay in place instead of turning with the
				// wreck's random rotation.
				if(smokeEffect != null) {
					smokeEffect.transform.parent = null;
				}
				if(fireEffect != null) {
					fireEffect.transform.parent = null;
				}
				transform.RotateAround(Vector3.forward, UnityEngine.Random.Range(0, 360));
			}

			sprite.DoAnim(anim);
			sprite.SetAnimCompleteDelegate(AnimDeathCompleted);
		}
		deathAnimIn = -1;
		deathAnimStarted = true;
	}


	public virtual void AnimDeathCompleted(SpriteBase spr) {
		// The delegate is cleared first so it fires only for the death animation.
		spr.SetAnimCompleteDelegate(null);

		startCol = spr.color;
		targetCol.r = spr.color.r;
		targetCol.g = spr.color.g;
		targetCol.b = spr.color.b;
		targetCol.a = 0f;

		fadingAfterDeath = true;
		fadingTime = 0f;
	}


	/// <summary>
	/// Resets the position.
	/// </summary>
	public virtual void ResetPosition() {
		//assume we have infantry
		tmpVec3.x = Random.value * ScreenInfo.Width*0.9f - ScreenInfo.Width*0.45f;
		// x is random within ±45% of screen width (Width 1000 gives -450 to 450). y is one sprite
		// height past Height/2, the edge that UpdateScale maps to layer 0.
		tmpVec3.y = ScreenInfo.Height/2 + sprite.height;
		tmpVec3.z = UnitSpawner.UNIT_Z;
		transform.position = tmpVec3;
	}

	public virtual void SetPosition(float x, float y) {
		tmpVec3.x = x;
		tmpVec3.y = y;
		tmpVec3.z = transform.position.z;
		transform.position = tmpVec3;
	}


	/// <summary>
	/// Gets the random move anim
	/// </summary>
	/// <returns>
	/// The random move anim
	/// </returns>
	public string RandomMoveAnim() {
		return "Move";
	}
	/// <summary>
	/// Gets the random shoot anim
	/// </summary>
	/// <returns>
	/// The random shoot anim
	/// </returns>
	public string RandomShootAnim() {
		return "Shoot";
	}


	/// <summary>
	/// Gets the random death anim.
	/// </summary>
	/// <returns>
	/// The random death anim
	/// </returns>
	public string RandomDeathAnim() {
		// An empty array gives null; a single name skips the random call.
		if(animDeath.Length == 0) {
			return null;
		}
		if(animDeath.Length == 1) {
			return animDeath[0];
		}
		return animDeath[UnityEngine.Random.Range(0, animDeath.Length)];
	}


	/// <summary>
	/// Pauses all unit activities, animations, tweens and particles
	/// </summary>
	public virtual void Pause() {
		paused = true;

		if(sprite != null) {
			sprite.PauseAnim();
		}

		if(isGroup) {
			UnitGroup g = this as UnitGroup;
			for(int i=0;i<g.members.Count; i++) {
				g.members[i].Pause();
			}
		}

		// Effects that are playing on a live unit are paused and flagged for Unpause; on a dead
		// unit they are stopped instead.
		if(smokeEffect != null) {
			if(smokeEffect.isPlaying && !dead) {
				smokeEffect.Pause();
				smokeEnabled = true;
			}
			if(dead) {
				smokeEffect.Stop();
				smokeEnabled = false;
			}
		}
		if(fireEffect != null) {
			if(fireEffect.isPlaying && !dead) {
				fireEffect.Pause();
				fireEnabled = true;
			}
			if(dead) {
				fireEffect.Stop();
				fireEnabled = false;
			}
		}
		if(dustEffect != null) {
			// Dust that isn't playing, or any dust on a dead unit, is stopped and won't be
			// resumed.
			if(dustEffect.isPlaying && !dead) {
				dustEffect.Pause();
				dustEnabled = true;
			}else {
				dustEffect.Stop();
				dustEnabled = false;
			}
		}
	}


	/// <summary>
	/// Resumes all units activities
	/// </summary>
	public virtual void Unpause() {
		paused = false;

		if(sprite != null) {
			sprite.UnpauseAnim();
		}

		if(isGroup) {
			UnitGroup g = this as UnitGroup;
			for(int i=0;i<g.members.Count; i++) {
				g.members[i].Unpause();
			}
		}

		// Dead units resume their sprite and group members, but not their effects.
		if(dead) {
			return;
		}

		if(smokeEffect != null && smokeEnabled) {
			smokeEffect.Play();
			smokeEnabled = false;
		}
		if(fireEffect != null && fireEnabled) {
			fireEffect.Play();
			fireEnabled = false;
		}
		if(dustEffect != null && dustEnabled) {
			dustEffect.Play();
			dustEnabled = false;
		}
	}


	/// <summary>
	/// Activate or deactivate all of scripts and game objects related to this unit
	/// </summary>
	/// <param name='active'>
	/// Is active.
	/// </param>
	public virtual void SetActive(bool active) {
		// Turning the script off also marks the unit free for UnitCache.GetElement, which reuses
		// units whose enabled is false.
		enabled = active;
		gameObject.SetActiveRecursively(active);
	}

	public virtual void Dispose() {
	}

	/// <summary>
	/// Gets the speed of this unit
	/// </summary>
	/// <value>
	/// The speed.
	/// </value>
	public virtual float Speed {
		get { return speed; }
	}

	/// <summary>
	/// Gets the type of this unit
	/// </summary>
	/// <value>
	/// The type.
	/// </value>
	public virtual UnitTypeEnum Type {
		get { return prototype.type; }
	}


	/// <summary>
	/// Gets the gold medal chance.
	/// </summary>
	public virtual int GoldMedalChance {
		get { 
			// A negative value means no override, so the prototype's chance is used. Any value of
			// 0 or more overrides it, and Reset doesn't clear it.
			if(goldMedalChance < 0)
				return prototype.goldMedalChance; 
			else
				return goldMedalChance;
		}
		set {
			goldMedalChance = value;
		}
	}

	/// <summary>
	/// Gets the silver medal chance.
	/// </summary>
	public virtual int SilverMedalChance {
		get { 
			if(silverMedalChance < 0)
				return this.prototype.silverMedalChance; 
			else
				return silverMedalChance;
		}
		set {
			silverMedalChance = value;
		}
	}

	/// <summary>
	/// Gets the bronze medal chance.
	/// </summary>
	public virtual int BronzeMedalChance {
		get { 
			if(bronzeMedalChance < 0)
				return this.prototype.bronzeMedalChance; 
			else
				return bronzeMedalChance;
		}
		set {
			bronzeMedalChance = value;
		}
	}


	/// <summary>
	/// Gets the life.
	/// </summary>
	public virtual int Life {
		get { return life; }
	}


	public virtual void SetMoveVector(Vector3 vec) {
		moveVector = vec;
	}



	/// <summary>
	/// Units are equal and hash alike when their ids match, and this includes all units still at
	/// the default -1.
	/// </summary>
	public override int GetHashCode() {
		return id;
	}
	
	public override bool Equals(object obj) {
		if(obj == null) return false;
		
		BaseUnit tmp = obj as BaseUnit;
		if(tmp == null) return false;

		return id == tmp.id;
	}




	/// <summary>
	/// Destroys references to this unit.
	/// </summary>
	void OnDestroy() {
		// Tweens are killed on both the unit and its transform, since Die tweens the transform.
		Go.killAllTweensWithTarget(this);
		Go.killAllTweensWithTarget(this.transform);
	}

	/// <summary>
	/// Resets the internal state for current element
	/// </summary>
	public virtual void Reset() {
		// Sprite and prototype are looked up here in case Reset runs before Start.
		if(sprite == null) {
			sprite = GetComponent<PackedSprite>();
		}
		if(prototype == null) {
			prototype = UnitFactory.types[typeName];
		}

		parent = null;
		dead = false;
		nextShotIn = 0;
		fadingAfterDeath = false;
		fadingTime = 0;
		delayedDamageTime = -1;
		deathAnimIn = -1;
		deathAnimStarted = false;
		smokeActive = false;
		fireActive = false;

		collider.enabled = true;

		if(smokeEffect != null) {
			smokeEffect.Stop();
		}
		if(fireEffect != null) {
			fireEffect.Stop();
		}
		if(dustEffect != null) {
			dustEffect.Stop();
		}

		sprite.SetColor(Color.white);
		sprite.Scale = 1f;
		transform.rotation = Quaternion.identity;

		life = prototype.baseLife;
		speed = prototype.baseSpeed;

		ResetPosition();

		if(sprite != null && sprite.enabled) {
			sprite.DoAnim(RandomMoveAnim());
		}

		// Groups skip InitActivity here.
		if(GetType() != typeof(UnitGroup)) {
			InitActivity();
		}
	}
}
