/*
 * Turns prefabs into live units, weapons and medals, each with its sprite attached to the right
 * sprite manager. Awake stores the instance and records every unit prefab's sprite size in
 * ElementStorage.sizeLookup. All static helpers go through that instance, so they work only after
 * a UnitFactory has run Awake. CreateElement takes the group prefab for UNIT_GROUP and otherwise
 * the unit prefab with the matching typeName. The static types table holds each unit name's stats,
 * built once from literal rows.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creates units, weapons and medals from the scene's prefabs, and holds the unit table and the sprite managers.
/// </summary>
public class UnitFactory : MonoBehaviour {
	/// <summary>
	/// Scale applied by ResetElement after FixSize; at 1 sizes stay unchanged.
	/// </summary>
	public static float UNIT_SIZE_FACTOR = 1f;

	/// <summary>
	/// Short aliases that keep each table row on one line.
	/// </summary>
	const UnitTypeEnum INF = UnitTypeEnum.Infantry, VEH = UnitTypeEnum.Vehicle;
	const UnitActivityEnum MOV = UnitActivityEnum.Moving, SHO = UnitActivityEnum.Shooting, MAS = UnitActivityEnum.MovingAndShooting,
		KAM = UnitActivityEnum.Kamikaze, TRU = UnitActivityEnum.Truck;
	const UnitFireTypeEnum BUL = UnitFireTypeEnum.Bullet, TNK = UnitFireTypeEnum.TANK;

	// name, type, activity, fire, life, speed, damage, special damage, shots, damage freq, reload, prepare, move time, gold %, silver %, bronze %
	public static Dictionary<UnitNameEnum, UnitType> types = Table(
		new UnitType(UnitNameEnum.SOLDIER_1, INF, MOV, BUL, 10, 70, 4, 0, 3, 1f, 1.5f, 0.5f, 3f, 1, 5, 20),
		new UnitType(UnitNameEnum.SOLDIER_2, INF, SHO, BUL, 15, 35, 5, 0, 3, 1f, 1.5f, 0.5f, 3f, 1, 6, 22),
		new UnitType(UnitNameEnum.SOLDIER_3, INF, MAS, BUL, 15, 35, 5, 0, 4, 1f, 1.5f, 0.5f, 3f, 1, 6, 22),
		new UnitType(UnitNameEnum.SOLDIER_4, INF, MOV, BUL, 20, 45, 6, 0, 4, 1f, 1.4f, 0.5f, 3f, 2, 7, 24),
		new UnitType(UnitNameEnum.SOLDIER_5, INF, SHO, BUL, 25, 40, 7, 0, 4, 1f, 1.3f, 0.5f, 3f, 2, 8, 25),
		new UnitType(UnitNameEnum.BAZOOKA, INF, SHO, BUL, 15, 35, 15, 0, 2, 1f, 3f, 1f, 3f, 3, 10, 25),
		new UnitType(UnitNameEnum.GRENADIER, INF, MAS, BUL, 15, 35, 10, 0, 3, 1f, 2.5f, 1f, 3f, 3, 10, 25),
		new UnitType(UnitNameEnum.KAMIKAZE, INF, KAM, BUL, 10, 60, 0, 60, 1, 1f, 1f, 0f, 0f, 3, 10, 25),
		new UnitType(UnitNameEnum.MORTAR, INF, SHO, BUL, 20, 30, 20, 0, 2, 1f, 4f, 1.5f, 4f, 4, 12, 25),
		new UnitType(UnitNameEnum.ARMOURED_1, VEH, MAS, TNK, 120, 25, 4, 0, 10, 0.5f, 1f, 1f, 4f, 5, 20, 40),
		new UnitType(UnitNameEnum.ARMOURED_2, VEH, MAS, TNK, 160, 25, 5, 0, 10, 0.5f, 1f, 1f, 4f, 6, 22, 40),
		new UnitType(UnitNameEnum.JEEP_1, VEH, MOV, BUL, 40, 55, 8, 0, 4, 1f, 1.5f, 0.5f, 3f, 4, 15, 40),
		new UnitType(UnitNameEnum.JEEP_2, VEH, MAS, TNK, 80, 50, 4, 0, 8, 0.6f, 1f, 0.5f, 3f, 5, 18, 40),
		new UnitType(UnitNameEnum.KAMIKAZE_TRUCK_1, VEH, KAM, BUL, 100, 45, 0, 150, 1, 1f, 1f, 0f, 0f, 6, 20, 40),
		new UnitType(UnitNameEnum.MOUNTED_1, VEH, SHO, TNK, 80, 30, 4, 0, 10, 0.5f, 1f, 1f, 4f, 5, 18, 40),
		new UnitType(UnitNameEnum.MOUNTED_2, VEH, SHO, TNK, 100, 30, 5, 0, 10, 0.5f, 1f, 1f, 4f, 6, 20, 40),
		new UnitType(UnitNameEnum.TANK_1, VEH, SHO, BUL, 200, 20, 30, 0, 3, 1f, 4f, 1.5f, 5f, 10, 30, 50),
		new UnitType(UnitNameEnum.TANK_2, VEH, SHO, BUL, 250, 20, 35, 0, 3, 1f, 4f, 1.5f, 5f, 12, 30, 50),
		new UnitType(UnitNameEnum.TANK_3, VEH, SHO, BUL, 300, 18, 40, 0, 3, 1f, 4f, 1.5f, 5f, 14, 30, 50),
		new UnitType(UnitNameEnum.TANK_4, VEH, SHO, BUL, 350, 18, 45, 0, 3, 1f, 4f, 1.5f, 5f, 16, 30, 50),
		new UnitType(UnitNameEnum.TANK_5, VEH, SHO, BUL, 400, 16, 50, 0, 3, 1f, 4f, 1.5f, 5f, 18, 30, 50),
		new UnitType(UnitNameEnum.TRUCK_1, VEH, TRU, BUL, 50, 35, 0, 0, 3, 1f, 2f, 0.5f, 3f, 6, 20, 40),
		new UnitType(UnitNameEnum.TRUCK_2, VEH, TRU, BUL, 150, 35, 0, 0, 3, 1f, 2f, 0.5f, 3f, 7, 22, 40));

	/// <summary>
	/// Keys rows by name, and a later row with the same name replaces an earlier one. Names with no
	/// row, such as UNIT_GROUP, have no entry.
	/// </summary>
	static Dictionary<UnitNameEnum, UnitType> Table(params UnitType[] all) {
		Dictionary<UnitNameEnum, UnitType> t = new Dictionary<UnitNameEnum, UnitType>();
		foreach (UnitType u in all) {
			t[u.name] = u;
		}
		return t;
	}

	/// <summary>One prefab for each unit name, its BaseUnit's typeName saying which.</summary>
	public BaseUnit[] unitPrefabs;
	/// <summary>
	/// Cloned when CreateElement is asked for UNIT_GROUP.
	/// </summary>
	public UnitGroup groupPrefab;
	public Medal goldMedalPrefab, silverMedalPrefab, bronzeMedalPrefab;
	/// <summary>
	/// Default managers: units for CreateElement, bunker for weapons, the game HUD for special
	/// weapons, and animations for medals.
	/// </summary>
	public SpriteManager unitsSM, bunkerSM, animationsSM, gameHudSM;

	private static UnitFactory _instance;

	/// <summary>
	/// Every unit prefab must carry a PackedSprite, since its width and height are read here; two
	/// prefabs with the same typeName leave the later size.
	/// </summary>
	void Awake() {
		_instance = this;
		foreach (BaseUnit prefab in unitPrefabs) {
			PackedSprite sprite = prefab.GetComponent<PackedSprite>();
			ElementStorage.sizeLookup[prefab.typeName] = new Vector2(sprite.width, sprite.height);
		}
	}

	/// <summary>
	/// These read the stored instance, so they need Awake to have run first.
	/// </summary>
	public static SpriteManager UnitsSM { get { return _instance.unitsSM; } }
	public static SpriteManager BunkerSM { get { return _instance.bunkerSM; } }
	public static SpriteManager AnimationsSM { get { return _instance.animationsSM; } }
	public static SpriteManager GameHudSM { get { return _instance.gameHudSM; } }

	public static BaseUnit CreateElement(UnitNameEnum type) {
		return CreateElement(type, UnitsSM);
	}

	public static BaseUnit CreateElement(UnitNameEnum type, SpriteManager spriteManager) {
		BaseUnit prefab = _instance.groupPrefab;
		if (type != UnitNameEnum.UNIT_GROUP) {
			// Array.Find returns the first prefab whose typeName matches.
			prefab = System.Array.Find(_instance.unitPrefabs, p => p.typeName == type);
		}
		BaseUnit unit = (BaseUnit)Instantiate(prefab);
		// The clone's typeName is set from the request, which also marks a group clone as
		// UNIT_GROUP.
		unit.typeName = type;
		PackedSprite sprite = unit.GetComponent<PackedSprite>();
		if (sprite != null) {
			// Only a unit with a sprite is moved to the manager; a group may have none.
			sprite.SetManager(spriteManager);
		}
		return unit;
	}

	/// <summary>Moves the unit's sprite to the manager and gives it its default size.</summary>
	public static void ResetElement(BaseUnit unit, SpriteManager spriteManager) {
		PackedSprite sprite = unit.GetComponent<PackedSprite>();
		if (sprite == null) {
			return;
		}
		sprite.SetManager(spriteManager);
		unit.sprite = sprite;
		// FixSize runs first, then the factor scales whatever size it leaves: an 80 by 60 sprite
		// with factor 1.5 becomes 120 by 90.
		unit.FixSize();
		sprite.SetSize(sprite.width * UNIT_SIZE_FACTOR, sprite.height * UNIT_SIZE_FACTOR);
	}

	public static GameObject CreateWeaponFromPrefab(GameObject prefab) {
		// Plain weapons default to the bunker's sprite manager.
		return CreateWeaponFromPrefab(prefab, BunkerSM);
	}

	public static GameObject CreateWeaponFromPrefab(GameObject prefab, SpriteManager spriteManager) {
		return Create(prefab, spriteManager);
	}

	public static GameObject CreateSpecialWeaponFromPrefab(GameObject prefab) {
		// Special weapons go to the game HUD's manager.
		return Create(prefab, GameHudSM);
	}

	static GameObject Create(GameObject prefab, SpriteManager spriteManager) {
		GameObject go = (GameObject)Instantiate(prefab);
		// The true argument includes inactive children, so hidden parts are registered too.
		foreach (PackedSprite p in go.GetComponentsInChildren<PackedSprite>(true)) {
			spriteManager.AddSprite(p);
		}
		return go;
	}

	public static Medal SpawnGoldMedal(Vector3 pos) { return SpawnMedal(_instance.goldMedalPrefab, pos, AnimationsSM); }
	/// <summary>
	/// Silver alone has an overload that takes a manager; it is the one the default uses.
	/// </summary>
	public static Medal SpawnSilverMedal(Vector3 pos) { return SpawnSilverMedal(pos, AnimationsSM); }
	public static Medal SpawnBronzeMedal(Vector3 pos) { return SpawnMedal(_instance.bronzeMedalPrefab, pos, AnimationsSM); }
	public static Medal SpawnSilverMedal(Vector3 pos, SpriteManager spriteManager) { return SpawnMedal(_instance.silverMedalPrefab, pos, spriteManager); }

	// medals are not put under the unit parent: every child there is a unit
	static Medal SpawnMedal(Medal prefab, Vector3 pos, SpriteManager spriteManager) {
		// Spawned at pos with no rotation and no parent.
		Medal medal = (Medal)Instantiate(prefab, pos, Quaternion.identity);
		PackedSprite sprite = medal.GetComponent<PackedSprite>();
		if (sprite != null) {
			sprite.SetManager(spriteManager);
		}
		return medal;
	}
}
