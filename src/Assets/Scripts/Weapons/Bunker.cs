/*
 * Holds the player's bunker as a scene singleton: its health, damage visuals, mounted weapons and
 * pause state, reached mostly through static wrappers over _instance set in Awake. Start sets life
 * to maxLife, then InitWeapons builds artillery and special weapon objects from the player's
 * equipped items and applies bunker mods, which can raise maxLife through SetLife. Hit subtracts
 * damage reduced by resistance, spawns smoke or fire as life crosses the thresholds in
 * effectTimes, and once life reaches zero starts a half-second countdown that Update turns into a
 * GameOverState. Effects are scattered inside the gun bounding box computed by _SetGunPositions.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bunker : MonoBehaviour
{
	public float life;
	public float maxLife = 2000f;
	/// <summary>
	/// -999 means no countdown is running. Hit sets it to 0.5 once, and Update counts it down.
	/// </summary>
	protected float gameOverIn = -999f;
	
	public PackedSprite[] bases;
	public PackedSprite[] roofs;
	public Transform[] guns;
	public Transform[] gunRotationBases;
	
	protected int currentBase, overlayBase, currentRoof, overlayRoof;
	
	public HeavyWeaponButton artilleryLeft, artilleryRight;
	public Transform artilleryLeftRotBase, artilleryRightRotBase;
	
	public ButtonToSwipe[] specialWeapons;
	
	public ParticleSystem smoke;
	public ParticleSystem smokeAndFire;
	public ParticleSystem explosion;
	/// <summary>
	/// Bounds of the first three guns, set in _SetGunPositions. Until then all four are 0, so every
	/// effect spawns at x 0, y 0.
	/// </summary>
	protected float minX, maxX, minY, maxY;
	
	/// <summary>
	/// Damage thresholds as fractions of maxLife, consumed from the end of the list.
	/// </summary>
	protected List<float> effectTimes;

	protected int gunCount;
	
	/// <summary>
	/// Bonus from the bunker_support mod, added to whatever max SetLife receives.
	/// </summary>
	protected float additionalLife = 0;

	/// <summary>
	/// Fraction of incoming damage ignored, taken from bunker_walls as a percentage. For example,
	/// 25 becomes 0.25, so 100 damage removes 75 life.
	/// </summary>
	protected float damageResistance = 0f;
	
	protected List<ParticleSystem> runningEffects;
	
	protected Color currentCol = Color.white;
	protected Color overlayCol = Color.white;
	
	/// <summary>
	/// The last Bunker to run Awake wins. Every static member dereferences it, so they need a
	/// Bunker to have woken first.
	/// </summary>
	private static Bunker _instance;
	
	void Awake()
	{
		_instance = this;
	}

	void Start ()
	{
		// Set before InitWeapons, which may call SetLife with this base value.
		life = maxLife;
		currentBase = currentRoof = 0;
		overlayBase = overlayRoof = 0;
		overlayCol.a = 0f;
		
		runningEffects = new List<ParticleSystem>();
		
		InitWeapons();
		InitEffectTimes();
	}
	
	void OnApplicationPause(bool pause)
	{
		// The pause flag is not checked, so the buttons are cleared both when the app pauses and
		// when it resumes.
		foreach (ButtonToSwipe b in specialWeapons)
		{
			b.Clear();
		}
	}
	
	public static void SetLife(float max)
	{		
		// Sets both max and current life, so the call also fully heals. For example, max 2000 with
		// a support bonus of 500 gives 2500 and 2500.
		_instance.maxLife = max + _instance.additionalLife;
		_instance.life = max + _instance.additionalLife;		
		DamageDisplay.UpdateValue();
	}
	
	public static void SetGunPositions(List<Vector2> gunPositions)
	{
		_instance._SetGunPositions(gunPositions);
	}
	
	public void _SetGunPositions(List<Vector2> gunPositions)
	{
		// Opposite sentinels, so the first gun sets every bound.
		minX = minY = 999f;
		maxX = maxY = -999f;
		for (int i = 0; i < gunPositions.Count; i++)
		{
			// Positions beyond the number of guns are ignored.
			if (i >= guns.Length)
			{
				return;
			}
			Vector3 pos = guns[i].position;
			// Only x is scaled by the screen width factor; y is used as given.
			pos.x = gunPositions[i].x * ScreenInfo.WidthFactor;
			pos.y = gunPositions[i].y;
			guns[i].position = pos;
			
			// Only the first three guns widen the bounds. Their flash and rotation base go 50
			// units lower, while later guns' rotation bases go 15 lower.
			if (i < 3)
			{
				if (pos.x < minX)
				{
					minX = pos.x;
				}
				if (pos.x > maxX)
				{
					maxX = pos.x;
				}
				if (pos.y < minY)
				{
					minY = pos.y;
				}
				if (pos.y > maxY)
				{
					maxY = pos.y;
				}
				
				pos.y -= 50f;
				Vector3 fPos = new Vector3(pos.x, pos.y, pos.z);
				guns[i].GetComponent<Gun>().flash.position = fPos;
			}
			else
			{
				pos.y -= 15f;
			}
			
			gunRotationBases[i].position = pos;
		}
		// Pulls the effect area down. For example, guns at y 400 to 420 give effects between y 300
		// and 370.
		maxY -= 50f;
		minY -= 100f;
	}
	
	public void InitEffectTimes()
	{
		effectTimes = new List<float>();
		// Read from the end, so thresholds are used in the order 0.4, 0.3, 0.2, 0.1, 0.05.
		effectTimes.Add(0.05f);
		effectTimes.Add(0.1f);
		effectTimes.Add(0.2f);
		effectTimes.Add(0.3f);
		effectTimes.Add(0.4f);
	}

	void Update ()
	{
		if (gameOverIn >= 0f)
		{
			gameOverIn -= Time.deltaTime;
			if (gameOverIn < 0f)
			{
				StateManager.ChangeState(new GameOverState());
			}
		}
	}
	
	public static void Hit(int damage)
	{
		// No damage is taken during the tutorial or after game over.
		if (StateManager.CurrentState.Type() == StateManager.TUTORIAL || StateManager.CurrentState.Type() == StateManager.GAMEOVER)
		{
			return;
		}
		_instance.life -= (1f - _instance.damageResistance) * damage;
		_instance.UpdateLook();
		DamageDisplay.UpdateValue();
		// The sentinel check starts the countdown only once, so further hits below zero do not
		// restart it.
		if (_instance.life <= 0f && _instance.gameOverIn == -999f)
		{
			_instance.gameOverIn = 0.50f;
		}
	}
	
	public void UpdateLook()
	{
		// At most one effect is spawned per call, even when one hit crosses several thresholds.
		// For example, a drop to 0.15 consumes only 0.4 but spawns fire, because the fire-or-smoke
		// choice uses the current life rather than the threshold.
		float normalizedLife = life / maxLife;
		if (effectTimes.Count > 0 && normalizedLife <= effectTimes[effectTimes.Count - 1])
		{
			if (normalizedLife <= 0.2f)
			{
				runningEffects.Add(SpawnEffect(smokeAndFire));
			}
			else
			{
				runningEffects.Add(SpawnEffect(smoke));
			}
			effectTimes.RemoveAt(effectTimes.Count - 1);
		}
	}
	
	public static void SpawnExplosion()
	{
		ParticleSystem effect = _instance.SpawnEffect(_instance.explosion);
		Vector3 localPos = effect.transform.position;
		// The explosion gets depth 50, while other effects keep 200.
		localPos.z = 50f;
		effect.transform.position = localPos;
	}
	
	public ParticleSystem SpawnEffect(ParticleSystem effect)
	{
		ParticleSystem newEffect = (ParticleSystem)Instantiate(effect);
		newEffect.transform.parent = transform;
		// Parented to the bunker but placed in world space at a random point inside the bounds.
		Vector3 localPos = new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), 200f);
		newEffect.transform.position = localPos;
		return newEffect;
	}
	
	public static Vector2 Center
	{
		// Midpoint of the adjusted bounds, which are all zero before _SetGunPositions.
		get { return new Vector2((_instance.minX + _instance.maxX) / 2f, (_instance.minY + _instance.maxY) / 2f); }
	}
	
	public void SpawnRandomEffect()
	{
		// The integer overload excludes the upper bound, so the result is 0 or 1 with equal odds.
		int prob = Random.Range(0, 2);
		if (prob == 0)
		{
			runningEffects.Add(SpawnEffect(smoke));
		}
		else
		{
			runningEffects.Add(SpawnEffect(smokeAndFire));
		}
	}
	
	public static void Pause()
	{
		_instance._Pause();
	}
	
	public static void Unpause()
	{
		_instance._Unpause();
	}
	
	public static void PauseWithoutFlameGun()
	{
		_instance._PauseWithoutFlameGun();
	}
	
	public void _PauseWithoutFlameGun()
	{
		for (int i = 0; i < guns.Length; i++)
		{
			if (guns[i] != null)
			{
				Gun gun = guns[i].GetComponentInChildren<Gun>();
				// An exact type comparison: only plain FlameGun instances keep running, and
				// subclasses are paused. Running effects are not paused here.
				if (gun != null && gun.GetType() != typeof(FlameGun))
				{
					gun.Pause();
				}
			}
		}
		
		for (int i = 0; i < specialWeapons.Length; i++)
		{
			if (specialWeapons[i] != null)
			{
				specialWeapons[i].Pause();
			}
		}
	}
	
	public void _Pause()
	{
		for (int i = 0; i < guns.Length; i++)
		{
			if (guns[i] != null)
			{
				Gun gun = guns[i].GetComponentInChildren<Gun>();
				if (gun != null)
				{
					gun.Pause();
				}
			}
		}
		
		for (int i = 0; i < specialWeapons.Length; i++)
		{
			if (specialWeapons[i] != null)
			{
				specialWeapons[i].Pause();
			}
		}
		
		// Null before Start has run.
		if (runningEffects != null)
		{
			foreach(ParticleSystem e in runningEffects)
			{
				e.Pause();
			}
		}
	}
	
	public void _Unpause()
	{
		for (int i = 0; i < guns.Length; i++)
		{
			if (guns[i] != null)
			{
				Gun gun = guns[i].GetComponentInChildren<Gun>();
				if (gun != null)
				{
					gun.Unpause();
				}
			}
		}
		
		for (int i = 0; i < specialWeapons.Length; i++)
		{
			if (specialWeapons[i] != null)
			{
				specialWeapons[i].Unpause();
			}
		}
		
		if (runningEffects != null)
		{
			foreach(ParticleSystem e in runningEffects)
			{
				e.Play();
			}
		}
	}
	
	public void InitWeapons()
	{
		gunCount = 0;
		if (PlayerInfo.GetItem(SlotEnum.MACHINE_GUN_L) != null)
		{
			gunCount++;
		}
		if (PlayerInfo.GetItem(SlotEnum.MACHINE_GUN_C) != null)
		{
			gunCount++;
		}
		if (PlayerInfo.GetItem(SlotEnum.MACHINE_GUN_R) != null)
		{
			gunCount++;
		}
		// With no machine gun equipped, anti_infantry_gun is bought at price 0 and equipped in the
		// left slot.
		if (gunCount == 0)
		{
			PlayerInfo.PurchaseItem(ItemInfo.GetById("anti_infantry_gun"), 0, SlotEnum.MACHINE_GUN_L, false);
			PlayerInfo.EquipItem("anti_infantry_gun", SlotEnum.MACHINE_GUN_L);
			gunCount = 1;
		}
		gunCount = 3;
		
		//ARTILLERY_L
		ShopItem sh = PlayerInfo.GetItem(SlotEnum.ARTILLERY_L);
		// Artillery is skipped on level 0. A side-specific prefab with an _l suffix is tried
		// before the generic one.
		if (sh != null && PlayerInfo.CurrentLevel != 0)
		{
			GameObject prefab = WeaponPrefabs.Get(sh.id + "_l");
			if (prefab == null)
			{
				prefab = WeaponPrefabs.Get(sh.id);
			}
			GameObject gunObject = UnitFactory.CreateWeaponFromPrefab(prefab);
			gunObject.transform.parent = artilleryLeft.transform;
			gunObject.transform.position = artilleryLeft.transform.position;
			// Lowers the gun 15 units below its button.
			gunObject.transform.Translate(0, -15, 0);
			gunObject.GetComponent<Gun>().bunkerBase = artilleryLeftRotBase;
			
			foreach (PackedSprite p in gunObject.GetComponentsInChildren<PackedSprite>())
			{
				// The gun's sprites are drawn by the bunker sprite manager.
				UnitFactory.BunkerSM.AddSprite(p);
			}

			artilleryLeft.gun = gunObject.GetComponent<Gun>();
			artilleryLeft.crosshair = artilleryLeft.gun.crosshair;
			artilleryLeft.gun.slot = SlotEnum.ARTILLERY_L;
			artilleryLeft.gun.SetItemParams(sh);
			
			// Each artillery piece gets its own reloading indicator under the same button.
			prefab = WeaponPrefabs.Get("reloading");
			GameObject reload = UnitFactory.CreateWeaponFromPrefab(prefab);
			Reloading rel = reload.GetComponent<Reloading>();
			rel.transform.parent = artilleryLeft.transform;
			rel.transform.position = artilleryLeft.transform.position;
			artilleryLeft.gun.reloading = rel;
		}
		
		//ARTILLERY_R
		sh = PlayerInfo.GetItem(SlotEnum.ARTILLERY_R);
		if (sh != null && PlayerInfo.CurrentLevel != 0)
		{
			GameObject prefab = WeaponPrefabs.Get(sh.id + "_r");
			if (prefab == null)
			{
				prefab = WeaponPrefabs.Get(sh.id);
			}
			GameObject gunObject = UnitFactory.CreateWeaponFromPrefab(prefab);
			gunObject.transform.parent = artilleryRight.transform;
			gunObject.transform.position = artilleryRight.transform.position;
			gunObject.transform.Translate(0, -15, 0);
			gunObject.GetComponent<Gun>().bunkerBase = artilleryRightRotBase;
			
			foreach (PackedSprite p in gunObject.GetComponentsInChildren<PackedSprite>())
			{
				UnitFactory.BunkerSM.AddSprite(p);
			}

			artilleryRight.gun = gunObject.GetComponent<Gun>();
			artilleryRight.crosshair = artilleryRight.gun.crosshair;
			artilleryRight.gun.slot = SlotEnum.ARTILLERY_R;
			artilleryRight.gun.SetItemParams(sh);
			
			prefab = WeaponPrefabs.Get("reloading");
			GameObject reload = UnitFactory.CreateWeaponFromPrefab(prefab);
			Reloading rel = reload.GetComponent<Reloading>();
			rel.transform.parent = artilleryRight.transform;
			rel.transform.position = artilleryRight.transform.position;
			artilleryRight.gun.reloading = rel;
		}

		
		//SPECIAL_WEAPON_L
		sh = PlayerInfo.GetItem(SlotEnum.SPECIAL_WEAPON_L);
		if (sh != null)
		{
			// Special weapons map to specialWeapons[0], [1] and [2] by slot. Each prefab needs a
			// child named Overlay with a PackedSprite.
			GameObject wpn = UnitFactory.CreateSpecialWeaponFromPrefab(WeaponPrefabs.Get(sh.id));
			wpn.transform.parent = specialWeapons[0].transform;
			wpn.transform.position = specialWeapons[0].transform.position;
			BunkerWeapon bunkerWeapon = wpn.GetComponent<BunkerWeapon>();
			bunkerWeapon.SetSlot(SlotEnum.SPECIAL_WEAPON_L);

			specialWeapons[0].weapon = bunkerWeapon;
			specialWeapons[0].sprite = wpn.GetComponent<PackedSprite>();
			specialWeapons[0].overlay = Func.FindChild(wpn, "Overlay").GetComponent<PackedSprite>();
			
			int sh_lvl = PlayerInfo.GetItemLevel(sh.id, SlotEnum.SPECIAL_WEAPON_L);
			// Crosshair side equals twice the damage area; for example, an area of 60 gives a 120
			// by 120 crosshair.
			float sh_sz = sh.DamageAreaAtLevel(sh_lvl) * 2;
			specialWeapons[0].crosshair.inner.SetSize(sh_sz, sh_sz);
			specialWeapons[0].crosshair.outer.SetSize(sh_sz, sh_sz);
		}
		
		//SPECIAL_WEAPON_C
		sh = PlayerInfo.GetItem(SlotEnum.SPECIAL_WEAPON_C);
		if (sh != null)
		{
			GameObject wpn = UnitFactory.CreateSpecialWeaponFromPrefab(WeaponPrefabs.Get(sh.id));
			wpn.transform.parent = specialWeapons[1].transform;
			wpn.transform.position = specialWeapons[1].transform.position;
			BunkerWeapon bunkerWeapon = wpn.GetComponent<BunkerWeapon>();
			bunkerWeapon.SetSlot(SlotEnum.SPECIAL_WEAPON_C);

			specialWeapons[1].weapon = bunkerWeapon;
			specialWeapons[1].sprite = wpn.GetComponent<PackedSprite>();
			specialWeapons[1].overlay = Func.FindChild(wpn, "Overlay").GetComponent<PackedSprite>();
			
			int sh_lvl = PlayerInfo.GetItemLevel(sh.id, SlotEnum.SPECIAL_WEAPON_C);
			float sh_sz = sh.DamageAreaAtLevel(sh_lvl) * 2;
			specialWeapons[1].crosshair.inner.SetSize(sh_sz, sh_sz);
			specialWeapons[1].crosshair.outer.SetSize(sh_sz, sh_sz);
		}
		
		//SPECIAL_WEAPON_R
		sh = PlayerInfo.GetItem(SlotEnum.SPECIAL_WEAPON_R);
		if (sh != null)
		{
			GameObject wpn = UnitFactory.CreateSpecialWeaponFromPrefab(WeaponPrefabs.Get(sh.id));
			wpn.transform.parent = specialWeapons[2].transform;
			wpn.transform.position = specialWeapons[2].transform.position;
			BunkerWeapon bunkerWeapon = wpn.GetComponent<BunkerWeapon>();
			bunkerWeapon.SetSlot(SlotEnum.SPECIAL_WEAPON_R);

			specialWeapons[2].weapon = bunkerWeapon;
			specialWeapons[2].sprite = wpn.GetComponent<PackedSprite>();
			specialWeapons[2].overlay = Func.FindChild(wpn, "Overlay").GetComponent<PackedSprite>();
			
			int sh_lvl = PlayerInfo.GetItemLevel(sh.id, SlotEnum.SPECIAL_WEAPON_R);
			float sh_sz = sh.DamageAreaAtLevel(sh_lvl) * 2;
			specialWeapons[2].crosshair.inner.SetSize(sh_sz, sh_sz);
			specialWeapons[2].crosshair.outer.SetSize(sh_sz, sh_sz);
		}
		
		//Bunker mods
		int modLevel = PlayerInfo.GetItemLevel("bunker_support", SlotEnum.BUNKER_MOD);
		// Any level above -1 applies the mod, including level 0.
		if (modLevel > -1)
		{
			float additionalVal = ItemInfo.GetById("bunker_support").ValueAtLevel(modLevel);
			additionalLife = additionalVal;
			// Passes the current base maxLife, so life becomes base plus bonus and is full.
			SetLife(maxLife);
		}
		modLevel = PlayerInfo.GetItemLevel("bunker_walls", SlotEnum.BUNKER_MOD);
		if (modLevel > -1)
		{
			float additionalVal = ItemInfo.GetById("bunker_walls").ValueAtLevel(modLevel);
			damageResistance = additionalVal / 100f;
		}
	}
	
	public static int GunCount
	{
		get { return _instance.gunCount; }
	}
	
	public static float Life
	{
		get { return _instance.life; }
	}
	public static float MaxLife
	{
		get { return _instance.maxLife; }
	}
	
	public static Bunker GetInstance()
	{
		return _instance;
	}
	
	public static int StarCount
	{
		// Computes floor(life / max × 5) + 1, capped at 5. For example, full life gives 6, capped
		// to 5; half life gives 3; and zero or slightly negative life gives 1.
		get { return Mathf.Min(5, (int)(Life * 1f / MaxLife * 5f) + 1); }
	}
}
