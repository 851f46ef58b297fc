/*
 * Battle tests for equipped weapons. StartWith opens level 1, day 0 on fresh prefs with items
 * given as "id@slot", then waits before units are spawned at field positions. Heavy weapons fire
 * when their button is tapped. Special weapons are dragged from their button to a unit's screen
 * position. The expected numbers assume SOLDIER_2 has 15 life, ARMOURED_1 has 120 and the bunker
 * has 1200.
 */
using UnityEngine;
using Xunit;

public class WeaponTests
{
	static BaseUnit Spawn(UnitNameEnum name, float x, float y)
	{
		// x and y are field coordinates with z at 0; drags convert them with Commands.ScreenOf.
		return GameManager.UnitSpawner.SpawnUnit(name, new Vector3(x, y, 0));
	}

	static void StartWith(params string[] equipped)
	{
		Harness.StartBattle(Harness.NewPrefs(), 1, 0, equipped);
		// The six-second wait lets spawns and taps happen in the running battle.
		Harness.Wait(6);
	}

	[Fact]
	public void TheMortarGunFiresABarrageWhereItsShellsFallAndThenReloads()
	{
		StartWith("mortar_gun@ARTILLERY_L");
		HeavyWeaponButton button = GameObject.Find("ArtilleryLeft").GetComponent<HeavyWeaponButton>();
		Assert.IsType<MortarGun>(button.gun);
		Harness.Tap("ArtilleryLeft");
		Harness.Wait(0.1f);
		// The soldier is put on the mortar's target and held still so the barrage falls on it.
		// CanAutoShoot is false right after the barrage and true again within the next 25 s, which
		// bounds the reload.
		BaseUnit soldier = Spawn(UnitNameEnum.SOLDIER_2, button.gun.targetV3.x, button.gun.targetV3.y);
		soldier.SetMoveVector(Vector3.zero);
		Harness.Wait(4);
		Assert.True(soldier.dead);
		Assert.False(button.gun.CanAutoShoot);
		Harness.Wait(25);
		Assert.True(button.gun.CanAutoShoot);
	}

	[Fact]
	public void TheTankGunHitsTheNearestVehicleOnly()
	{
		StartWith("tank_gun@ARTILLERY_R");
		BaseUnit soldier = Spawn(UnitNameEnum.SOLDIER_2, 200, -100);
		BaseUnit near = Spawn(UnitNameEnum.ARMOURED_1, 150, -50);
		BaseUnit far = Spawn(UnitNameEnum.ARMOURED_1, -200, 300);
		Harness.Tap("ArtilleryRight");
		Harness.Wait(3);
		// The near tank loses 80 of its 120 life, while the far tank and the soldier (15) keep
		// theirs, so only the closer vehicle was hit.
		Assert.Equal(120 - 80, near.Life);
		Assert.Equal(120, far.Life);
		Assert.Equal(15, soldier.Life);
	}

	[Fact]
	public void TheFlameGunBurnsTheInfantryItsFlamesTouch()
	{
		StartWith("flame_gun@ARTILLERY_L");
		BaseUnit inFlames = Spawn(UnitNameEnum.SOLDIER_4, -200, -150);
		BaseUnit farAway = Spawn(UnitNameEnum.SOLDIER_4, 250, 400);
		inFlames.SetMoveVector(Vector3.zero);
		Harness.Tap("ArtilleryLeft");
		Harness.Wait(3);
		Assert.True(inFlames.dead);
		Assert.False(farAway.dead);

		// The second part buys the flame gun through PurchaseItem on menu-started prefs; in that
		// battle the flames must still be playing 11 s after the tap.
		string prefs = Harness.NewPrefs();
		Harness.Start(prefs);
		Harness.Equip("flame_gun", SlotEnum.ARTILLERY_L);
		PlayerInfo.PurchaseItem(ItemInfo.GetById("flame_gun"), 1, SlotEnum.ARTILLERY_L, false);
		Harness.StartBattle(prefs, 1, 0);
		Harness.Wait(6);
		Harness.Tap("ArtilleryLeft");
		Harness.Wait(11);
		Assert.True(((FlameGun)GameObject.Find("ArtilleryLeft").GetComponent<HeavyWeaponButton>().gun).flames.isPlaying);
	}

	[Fact]
	public void AGrenadeDraggedOntoTheFieldHurtsTheUnitsWhereItFallsAndReloads()
	{
		StartWith("grenade@SPECIAL_WEAPON_L");
		BaseUnit hit = Spawn(UnitNameEnum.SOLDIER_2, -50, 50);
		BaseUnit missed = Spawn(UnitNameEnum.SOLDIER_2, 200, 250);
		ButtonToSwipe button = GameObject.Find("SpecialWeaponL").GetComponent<ButtonToSwipe>();
		Vector2 from = Commands.ScreenOf(button.transform.position), to = Commands.ScreenOf(hit.transform.position);
		Commands.Drag(from.x, from.y, to.x, to.y);
		Harness.Wait(1.5f);
		Assert.True(hit.dead);
		Assert.False(missed.dead);
		// truncatedTop in 0..0.5 is the check that the button shows its reload 1.5 s after the
		// throw.
		Assert.InRange(button.overlay.truncatedTop, 0f, 0.5f);

		to = Commands.ScreenOf(missed.transform.position);
		Commands.Drag(from.x, from.y, to.x, to.y);
		Harness.Wait(1.5f);
		// A second drag made during the reload must not kill the far soldier.
		Assert.False(missed.dead);
	}

	[Fact]
	public void AGrenadeOnAGroupOfSoldiersKillsEveryMemberInsideTheBlast()
	{
		StartWith("grenade@SPECIAL_WEAPON_L");
		// SOLDIER_1 spawns as a UnitGroup. Its members are copied to an array so the check covers
		// everyone present at spawn.
		UnitGroup group = (UnitGroup)Spawn(UnitNameEnum.SOLDIER_1, 0, 100);
		group.SetMoveVector(Vector3.zero);
		BaseUnit[] members = group.members.ToArray();
		Vector2 from = Commands.ScreenOf(GameObject.Find("SpecialWeaponL").transform.position), to = Commands.ScreenOf(group.transform.position);
		Commands.Drag(from.x, from.y, to.x, to.y);
		Harness.Wait(1.5f);
		// More than one member confirms the blast was tested on a real group.
		Assert.True(members.Length > 1);
		Assert.All(members, m => Assert.True(m.dead));
	}

	[Fact]
	public void AMortarShellDraggedOntoTheFieldDropsItsShellsThere()
	{
		StartWith("mortar_shell@SPECIAL_WEAPON_C");
		BaseUnit tank = Spawn(UnitNameEnum.ARMOURED_1, 0, 100);
		tank.SetMoveVector(Vector3.zero);
		Vector2 from = Commands.ScreenOf(GameObject.Find("SpecialWeaponC").transform.position), to = Commands.ScreenOf(tank.transform.position);
		Commands.Drag(from.x, from.y, to.x, to.y);
		Harness.Wait(3);
		// At most 40 life left means at least two 40-damage shells hit the stationary tank.
		Assert.True(tank.Life <= 120 - 2 * 40);
	}

	[Fact]
	public void BunkerModsAddLifeAndResistDamage()
	{
		StartWith("bunker_support@BUNKER_MOD");
		// The support mod raises max life from 1200 to 1400.
		Assert.Equal(1200 + 200, Bunker.MaxLife);
		StartWith("bunker_walls@BUNKER_MOD");
		Bunker.Hit(100);
		// StartWith restarts on fresh prefs, so only the walls apply: a 100 hit leaves 1115 (85
		// taken), compared to two decimal places.
		Assert.Equal(1200 - 85, Bunker.Life, 2);
	}
}
