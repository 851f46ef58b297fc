/*
 * Spawns the current wave's enemies and decides when a day ends. Update is meant to run every
 * frame. It accumulates a timer, shows a wave tutorial popup once, and spawns whenever the timer
 * passes the wave's spawnFreq. It also advances the level. During an end wave it checks every two
 * seconds and calls GameManager.EndOfDay once no child unit is alive and no active medal is on
 * screen. The SpawnUnit overloads fill in defaults and funnel into the full overload. That
 * overload takes units from UnitCache, applies medal overrides, places the unit and parents it
 * under unitParent, which Pause, Unpause and the end check then walk.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSpawner
{
	private Vector3 tmpVec = new Vector3();
	public static float UNIT_Z = 410;
	private int spawnAreas = 6;
	// reuse ensures some distance before units can spawn in same area
	private int reuseAfterAreas;
	private List<int> prevSpawnAreas;
	public Transform unitParent;
	private float spawnTime;
	private Wave currentWave;
	private BaseUnit[] remaining;
	private GameObject[] remainingMedals;
	public bool shouldDisplayTutorial;
	// spawn caching
	private bool usingCache = true;
	/// <summary>
	/// Sentinel x value: a position with x at or below it tells SpawnUnit to choose the placement
	/// itself.
	/// </summary>
	private float POSITION_NULL_VALUE = -9999f;

	public UnitSpawner(Transform parent, bool useCache)
	{
		if(useCache) {
			// The caches are rebuilt from the current level before any spawn, so the pooled units
			// match that level's enemy list.
			InitCacheFromLevel(LevelInfo.currentLevel);
		}

		usingCache = useCache;
		remaining = null;
		prevSpawnAreas = new List<int>(spawnAreas);
		reuseAfterAreas = 4;
		unitParent = parent;

		shouldDisplayTutorial = LevelInfo.currentLevel.CurrentWave.hasTutorial;
	}

	public void InitCacheFromLevel(Level lev)
	{
		// Clears the old pools, then makes one pool per enemy type, sized by the level's count for
		// that type. It also makes a pool of 50 group containers, which grouped enemy types use.
		UnitCache.ClearCache();
		foreach (UnitNameEnum type in lev.enemies.Keys) {
			UnitCache.CreateElementCache(type, lev.enemies[type]);
		}
		UnitCache.CreateElementCache(UnitNameEnum.UNIT_GROUP, 50);
	}

	public void Update()
	{
		spawnTime += Time.deltaTime;
		// The wave is captured before the level update below, so in a frame where the level moves
		// on, the end-wave check still uses the wave that was current at the start of the frame.
		Wave currentWave = LevelInfo.currentLevel.CurrentWave;

		if (currentWave == null) {
			return;
		}

		if(shouldDisplayTutorial && StateManager.CurrentState.GetType() == typeof(GameManager)) {
			// The flag is cleared before the popup check, so the tutorial is tried only once per
			// wave even when the popup was already seen. It only fires while GameManager is the
			// active state.
			shouldDisplayTutorial = false;

			if(!PlayerInfo.IsPopupDone(currentWave.tutorialUnit.ToString())) {
				StateManager.ChangeState(new UnitPopupState(currentWave.tutorialUnit, currentWave.TutorialText()));
			}
		}

		if (spawnTime > currentWave.spawnFreq && !currentWave.IsEndWave) {
			Spawn();
			spawnTime = 0;
		}

		// update level and then check if new level
		if(LevelInfo.currentLevel.Update()) {
			// The timer resets when a new wave begins, so its first spawn waits a full spawnFreq.
			spawnTime = 0;
			Wave incomingWave = LevelInfo.currentLevel.CurrentWave;
			shouldDisplayTutorial = incomingWave != null && incomingWave.hasTutorial;
		}

		if (currentWave.IsEndWave) {
			// During an end wave nothing spawns and the timer serves as a two-second poll for the
			// end-of-day check.
			if (spawnTime > 2) {
				CheckEnemiesOnScreen();
				spawnTime = 0;
			}
			return;
		}
	}

	public void Spawn()
	{
		UnitNameEnum type = LevelInfo.currentLevel.CurrentWave.RandomEnemy();
		string medal = LevelInfo.currentLevel.CurrentWave.EnemyMedal(type);
		// Only x needs the sentinel; SpawnUnit ignores the rest of the vector when x is at or
		// below it.
		tmpVec.x = POSITION_NULL_VALUE;
		SpawnUnit(type, medal, tmpVec);

		// Spawning on specific level days feeds progress counters to the matching tutorials.
		if(LevelInfo.currentLevel.id == "LEV_1") {
			if(PlayerInfo.CurrentLevelDay == 0) {
				TutorialLauncher.UpdateForTut("targeting", 1);
			}
			else if(PlayerInfo.CurrentLevelDay == 1) {
				TutorialLauncher.UpdateForTut("multitargeting", 1);
			}
			else if(PlayerInfo.CurrentLevelDay == 2) {
				TutorialLauncher.UpdateForTut("grenade", 1);
			}
		}
		else if(LevelInfo.currentLevel.id == "LEV_2" && PlayerInfo.CurrentLevelDay == 3) {
			TutorialLauncher.UpdateForTut("artillery", 1);
		}
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, Vector3 position)
	{
		return SpawnUnit(type, null, position);
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position)
	{
		// Random.Range with int bounds excludes the upper bound, so groups get 3 to 5 members.
		return SpawnUnit(type, medal, position, Random.Range(3, 6));
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount)
	{
		return SpawnUnit(type, medal, position, groupCount, UnitFactory.UnitsSM);
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount, SpriteManager spriteManager)
	{
		return SpawnUnit(type, medal, position, groupCount, -1f, spriteManager);
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount, float startAngle, SpriteManager spriteManager)
	{
		return SpawnUnit(type, medal, position, groupCount, startAngle, spriteManager, false);
	}

	public BaseUnit SpawnUnit(UnitNameEnum type, string medal, Vector3 position, int groupCount, float startAngle, SpriteManager spriteManager, bool forceNew)
	{

		if (type == UnitNameEnum.NONE) {
			return null;
		}

		BaseUnit unit;

		// init proper unit type
		if(BaseUnit.IsSpawnedInGroups(type)) {
			UnitGroup group = (UnitGroup)UnitCache.GetElement(UnitNameEnum.UNIT_GROUP, spriteManager, forceNew);
			group.isGroup = true;

			group.Init(type, groupCount, startAngle, spriteManager, forceNew);

			// Members are reparented under the group transform so they move with it, and start
			// their Move animation.
			for (int j = 0; j < group.members.Count; j++) {
				Transform memberTransform = group.members[j].transform;
				memberTransform.parent = group.transform;
				group.members[j].sprite.DoAnim("Move");
			}

			unit = group;
		} else {
			unit = UnitCache.GetElement(type, spriteManager, forceNew);
		}

		unit.isSpawning = true;

		if (medal != null) {
			// A named medal forces that medal's chance to 100 and "none" zeroes all three; any
			// other string leaves the unit's chances as they were.
			switch(medal) {
			case "gold":
				unit.GoldMedalChance = 100;
				break;
			case "silver":
				unit.SilverMedalChance = 100;
				break;
			case "bronze":
				unit.BronzeMedalChance = 100;
				break;
			case "none":
				unit.GoldMedalChance = 0;
				unit.SilverMedalChance = 0;
				unit.BronzeMedalChance = 0;
				break;
			}
		}

		// give position
		if(position.x > POSITION_NULL_VALUE) {
			// Computes the offset from the unit's current position to (position.x, position.y,
			// UNIT_Z) and translates by it.
			Vector3 moveToPos = unit.transform.position;
			moveToPos.x = position.x - moveToPos.x;
			moveToPos.y = position.y - moveToPos.y;
			moveToPos.z = UNIT_Z - moveToPos.z;

			unit.transform.Translate(moveToPos);
		}
		// find good spawn spot for vehicles
		// find another spot if too close to previously chosen spot
		else if(unit.prototype.type == UnitTypeEnum.Vehicle && !BaseUnit.IsSpawnedInGroups(type)) {

			// Picks one of six screen-width areas, rejecting any recently used area and any within
			// one of the last pick. For example, if the last pick was 2, areas 1, 2 and 3 are all
			// rejected.
			int spawnArea = Random.Range(0, spawnAreas);
			int prevSpawn = prevSpawnAreas.Count > 0 ? prevSpawnAreas[prevSpawnAreas.Count-1] : -999;
			while(prevSpawnAreas.Contains(spawnArea) || Mathf.Abs(spawnArea-prevSpawn) <= 1) {
				spawnArea = Random.Range(0, spawnAreas);
			}

			prevSpawnAreas.Add(spawnArea);
			if (prevSpawnAreas.Count == reuseAfterAreas) {
				prevSpawnAreas.RemoveAt(0);
			}

			// find random x position based on spawn point
			float newXPos = -ScreenInfo.Width/2f + (spawnArea+0.5f)*ScreenInfo.Width/spawnAreas;
			Vector3 currPos = unit.transform.position;
			currPos.x = newXPos;
			unit.transform.position = currPos;
		}


		// Gives each spawned unit a random id from 1 to 9999998; ids are not checked for
		// uniqueness.
		unit.id = Random.Range(1, 9999999);
		unit.isSpawning = false;
		unit.transform.parent = unitParent;

		return unit;
	}

	public void Pause() 
	{
		for (int i = 0; i < unitParent.childCount; i++) {
			BaseUnit child = unitParent.GetChild(i).GetComponent<BaseUnit>();
			child.Pause();
		}

		// Only medals that are both on screen and active are paused; off-screen medals keep their
		// state.
		remainingMedals = GameObject.FindGameObjectsWithTag("Medal");
		for (int i = 0; i < remainingMedals.Length; i++) {
			if (GameManager.IsOnScreen(remainingMedals[i].transform.position) && remainingMedals[i].gameObject.active) {
				Medal medalComp = remainingMedals[i].GetComponent<Medal>();
				if (medalComp != null) {
					medalComp.Pause();
				}
			}
		}
	}

	public void Unpause() 
	{
		for (int i = 0; i < unitParent.childCount; i++) {
			BaseUnit child = unitParent.GetChild(i).GetComponent<BaseUnit>();
			child.Unpause();
		}

		remainingMedals = GameObject.FindGameObjectsWithTag("Medal");
		for (int i = 0; i < remainingMedals.Length; i++) {
			if (GameManager.IsOnScreen(remainingMedals[i].transform.position) && remainingMedals[i].gameObject.active) {
				Medal medalComp = remainingMedals[i].GetComponent<Medal>();
				if (medalComp != null) {
					medalComp.Unpause();
				}
			}
		}
	}

	public void UnpauseOld()
	{
		remaining = unitParent.GetComponentsInChildren<BaseUnit>();
		for (int i = 0; i < remaining.Length; i++) {
			remaining[i].Unpause();
		}

		Medal[] medals = (Medal[])Object.FindObjectsOfType(typeof(Medal));
		for (int i = 0; i < medals.Length; i++) {
			if (GameManager.IsOnScreen(medals[i].transform.position) && medals[i].gameObject.active) {
				medals[i].Unpause();
			}
		}
	}

	public void CheckEnemiesOnScreen()
	{
		// Returns at the first living child, so the day cannot end while any unit under unitParent
		// is alive.
		for (int i = 0; i < unitParent.childCount; i++) {
			BaseUnit unit = unitParent.GetChild(i).GetComponent<BaseUnit>();
			if (!unit.dead) {
				return;
			}
		}

		// check other medals on screen
		remainingMedals = GameObject.FindGameObjectsWithTag("Medal");
		for (int i = 0; i < remainingMedals.Length; i++) {
			// Any active medal still on screen also postpones the end of day until a later check.
			if (GameManager.IsOnScreen(remainingMedals[i].transform.position) && remainingMedals[i].gameObject.active) {
				return;
			}
		}

		GameManager.EndOfDay();
	}
}
