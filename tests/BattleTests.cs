/*
 * Drives the Game scene through Harness: each test starts a battle from its own new PlayerPrefs
 * file, advances engine time with Wait, then spawns units, taps or deals damage and asserts on
 * game state, the log and the scenes asked for. Some tests reopen the same prefs file with
 * Harness.Start or StartBattle to check what the battle saved. The assembly disables parallel test
 * runs, so the static game state is only ever touched by one test at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void APhaseIsWonThroughTapsAndTheNextPhaseIsSaved()
	{
		// The same file is reopened by Harness.Start at the end, so the last asserts read only
		// what survives a restart: the saved file.
		string prefs = Harness.NewPrefs();
		Harness.StartBattle(prefs);
		Harness.Wait(1.5f);
		Assert.Equal("Normandy, Phase 1", GameObject.Find("AnimText").GetComponent<TextMesh>().text);
		Assert.Equal("Backgrounds/bg_normandy", GameManager.GetInstance().background.renderer.material.mainTexture.name);

		// Fight taps every half second until the Shop scene is asked for and gives up after 180
		// seconds, so the next assert fails if the phase was not won in that time.
		Harness.Fight(() => Harness.ScenesAsked.Contains("Shop"), 180);

		Assert.Contains("Shop", Harness.ScenesAsked);
		Assert.True(GameManager.KillCount > 0);
		Assert.Contains(Harness.Log, l => l.StartsWith("Stars this phase: "));
		Harness.Start(prefs);
		// Day index 1 for location 0 means winning the phase moved the saved progress on by one,
		// and the stars saved for day 0 must lie from 1 to 5.
		Assert.Equal(1, PlayerInfo.LevelDay(0));
		Assert.InRange(PlayerInfo.GetStarCountForDay(0, 0), 1, 5);
	}

	[Fact]
	public void WavesSwitchAtTheirTimesAndSpawnByChance()
	{
		Harness.Start(Harness.NewPrefs());
		Day day = LevelInfo.Get(0).days[0];
		day.Reset();
		int switchedAt = -1;
		// Each pass stands for one frame, counted at 30 frames per second, for at most 40 seconds
		// (1200 frames). switchedAt keeps only the first frame on which Update reports a wave
		// change, and the loop stops once the end wave is current. A first switch at frame 450
		// gives 450 / 30 = 15 seconds, inside the 14.9 to 15.1 range checked next.
		for (int frame = 1; frame <= 40 * 30 && !day.CurrentWave.IsEndWave; frame++)
			if (day.Update() && switchedAt < 0) switchedAt = frame;
		Assert.InRange(switchedAt / 30f, 14.9f, 15.1f);
		Assert.InRange(day.DayTime, 34.9f, 35.1f);

		Wave wave = new Wave();
		wave.AddType(UnitNameEnum.SOLDIER_2, 10, null);
		// A type with weight 0 must never be drawn, so all 200 draws must give SOLDIER_2.
		wave.AddType(UnitNameEnum.JEEP_1, 0, "gold");
		Assert.All(Enumerable.Range(0, 200), i => Assert.Equal(UnitNameEnum.SOLDIER_2, wave.RandomEnemy()));
		Assert.Equal(UnitNameEnum.NONE, new Wave().RandomEnemy());
		Wave even = new Wave();
		even.AddType(UnitNameEnum.SOLDIER_1, 1, null);
		even.AddType(UnitNameEnum.SOLDIER_2, 1, null);
		// With equal weights of 1, SOLDIER_2 only has to turn up at least once in 200 draws, so
		// the check does not depend on exact odds.
		Assert.Contains(UnitNameEnum.SOLDIER_2, Enumerable.Range(0, 200).Select(i => even.RandomEnemy()));

		Level survival = LevelInfo.Get(LevelInfo.LevelCount - 1);
		// On the last level, day 1 must select days[0]; Assert.Same checks that it is the very
		// same Day object.
		survival.SetDay(1);
		Assert.Same(survival.days[0], survival.CurrentDay);
	}

	[Fact]
	public void ATapAimsAFreeGunOfTheRightKindWhichKillsTheUnit()
	{
		// The extra item uses the "id@SLOT" form that StartBattle splits on '@', here putting
		// anti_vehicle_gun in the MACHINE_GUN_C slot.
		Harness.StartBattle(Harness.NewPrefs(), 0, 0, "anti_vehicle_gun@MACHINE_GUN_C");
		Harness.Wait(6);
		BaseUnit soldier = GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_2, new Vector3(-100, 100, 0));
		BaseUnit jeep = GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.JEEP_1, new Vector3(150, 150, 0));
		Harness.Wait(0.1f);

		// The soldier is tapped first and the jeep second, and each must be taken by a different
		// crosshair: the soldier by crosshairs[0] and the jeep by crosshairs[1].
		Harness.TapAt(soldier.transform.position);
		Harness.Wait(0.2f);
		Harness.TapAt(jeep.transform.position);
		Harness.Wait(0.2f);
		Crosshair[] crosshairs = Object.FindObjectOfType<CrosshairSetter>().crosshairs;
		Assert.Same(soldier, crosshairs[0].targetUnit);
		Assert.Same(jeep, crosshairs[1].targetUnit);

		// The rotation is read before the three-second wait so the test sees that the gun turned,
		// not only that the target died.
		Quaternion before = crosshairs[0].gun.transform.rotation;
		Harness.Wait(3);
		Assert.NotEqual(before, crosshairs[0].gun.transform.rotation);
		Assert.True(soldier.dead);
		Assert.Null(crosshairs[0].targetUnit);
		// GetCurAnim returns the last animation given to PlayAnim or DoAnim, so the dead soldier's
		// sprite must have been told to play Death1.
		Assert.Equal("Death1", soldier.sprite.GetCurAnim().name);
	}

	[Fact]
	public void UnitsDieOfDamageAndAGroupDiesWithItsLastMember()
	{
		Harness.StartBattle(Harness.NewPrefs());
		Harness.Wait(6);
		BaseUnit soldier = GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_2, new Vector3(0, 200, 0));
		int life = soldier.Life;
		// A hit of life - 1 leaves exactly 1 point, so the unit must survive it and die to the
		// next hit of 1, which must add exactly one kill.
		soldier.Hit(life - 1, null);
		Assert.False(soldier.dead);
		int kills = GameManager.KillCount;
		soldier.Hit(1, null);
		Assert.True(soldier.dead);
		Assert.Equal(kills + 1, GameManager.KillCount);
		Harness.Wait(6);
		Assert.False(soldier.gameObject.activeSelf);

		// This overload spawns a group of three SOLDIER_1 members. The cast throws if SpawnUnit
		// returns anything other than a UnitGroup.
		UnitGroup group = (UnitGroup)GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_1, null, new Vector3(0, 200, 0), 3);
		Assert.Equal(3, group.members.Count);
		while (group.members.Count > 1) group.Hit(100, null);
		Assert.False(group.dead);
		group.members[0].Hit(100, null);
		Assert.True(group.dead);
	}

	[Fact]
	public void AGroupStartsAndStopsShootingWithEachOfItsMembers()
	{
		Harness.StartBattle(Harness.NewPrefs());
		Harness.Wait(6);
		UnitGroup group = (UnitGroup)GameManager.UnitSpawner.SpawnUnit(UnitNameEnum.SOLDIER_1, null, new Vector3(0, 0, 0), 2);
		// Only member 0 is moved, to half the screen height at unit depth. The group's StartShoot
		// must then fail while member 1 is preparing rather than too early.
		group.members[0].transform.position = new Vector3(0, ScreenInfo.Height / 2, UnitSpawner.UNIT_Z);
		Assert.False(group.activity.StartShoot());
		Assert.False(group.members[1].activity.tooEarlyToShoot);
		Assert.True(group.members[1].activity.isPreparing);

		// EndBlocked on the group must reach member 1 and clear its preparing flag.
		group.activity.EndBlocked();
		Assert.False(group.members[1].activity.isPreparing);
	}

	[Fact]
	public void ATappedMedalAddsToTheScoreOnce()
	{
		Harness.StartBattle(Harness.NewPrefs());
		Harness.Wait(6);
		int score = PlayerInfo.Score;
		Medal medal = UnitFactory.SpawnGoldMedal(new Vector3(50, 0, UnitSpawner.UNIT_Z));
		Harness.Wait(0.5f);
		Harness.TapAt(medal.transform.position);
		Harness.Wait(0.2f);
		// The second tap on the same spot must not pay again, so the score rises by 30 once, not
		// 60.
		Harness.TapAt(medal.transform.position);
		Harness.Wait(1);
		Assert.Equal(score + 30, PlayerInfo.Score);
		Assert.False(medal.gameObject.activeSelf);
	}

	[Fact]
	public void TheBunkerLosesStarsAsItIsHit()
	{
		Harness.StartBattle(Harness.NewPrefs());
		Harness.Wait(6);
		// A new bunker has 5 stars, and a hit of 500 must leave 500 life and 3 stars.
		Assert.Equal(5, Bunker.StarCount);
		Bunker.Hit(500);
		Assert.Equal(500, Bunker.Life);
		Assert.Equal(3, Bunker.StarCount);
	}

	[Fact]
	public void TheLastPhaseUnlocksTheNextLocationAndTheLastLocationLeadsToTheEnding()
	{
		string prefs = Harness.NewPrefs();
		// Day index 2 is Normandy's last phase, since StartTests expects location 0 to have three
		// days.
		Harness.StartBattle(prefs, 0, 2);
		Harness.Wait(6);
		// CheckEnemiesOnScreen is called directly instead of fighting, and the phase must then end
		// as won.
		GameManager.UnitSpawner.CheckEnemiesOnScreen();
		Harness.Wait(7);
		TextMesh animText = GameObject.Find("AnimText").GetComponent<TextMesh>();
		// Only this message is trimmed; the unlock message checked next must match exactly.
		Assert.Equal("Normandy defended.", animText.text.Trim());
		Harness.Wait(5);
		Assert.True(PlayerInfo.IsLevelFinished(0));
		Assert.True(PlayerInfo.IsLevelUnlocked(1));
		Assert.Equal(1, PlayerInfo.CurrentLevel);
		Assert.Equal("Ardennes unlocked!", animText.text);
		Harness.Tap("Background");
		Harness.Wait(1);
		Assert.Contains("LevelSelect", Harness.ScenesAsked);

		// The same prefs file is reused, so progress saved by the Normandy win carries into the
		// battle at location 3, day index 1. Winning there must ask for Ending and mark the game
		// finished.
		Harness.StartBattle(prefs, 3, 1);
		Harness.Wait(6);
		GameManager.UnitSpawner.CheckEnemiesOnScreen();
		Harness.Wait(12);
		Assert.Contains("Ending", Harness.ScenesAsked);
		Assert.True(PlayerInfo.GameFinished);
	}

	[Fact]
	public void AReplayedPhaseGoesBackToLevelSelect()
	{
		Harness.StartBattle(Harness.NewPrefs());
		// The flag is set after StartBattle has saved the phase. Winning must then go to
		// LevelSelect, leave day index 0 unchanged and clear the flag.
		PlayerInfo.IsRepeatingLevel = true;
		Harness.Wait(6);
		GameManager.UnitSpawner.CheckEnemiesOnScreen();
		Harness.Wait(8);
		Assert.Contains("LevelSelect", Harness.ScenesAsked);
		Assert.Equal(0, PlayerInfo.LevelDay(0));
		Assert.False(PlayerInfo.IsRepeatingLevel);
	}
}
