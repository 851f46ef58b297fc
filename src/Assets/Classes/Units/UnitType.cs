/// <summary>
/// Prototype of a unit kind: what all units of one name share.
/// </summary>
public class UnitType {
	public UnitNameEnum name;
	public UnitTypeEnum type;
	public UnitActivityEnum activity;
	public UnitFireTypeEnum fireType;

	/// <summary>
	/// UnitGroup.Init multiplies this by the member count to get the group's life.
	/// </summary>
	public int baseLife;
	public float baseSpeed;
	public int baseDamage;
	public int specialDamage;
	public int shotCount;
	/// <summary>
	/// Per UnitFireTypeEnum, TANK units fire steadily at this rate.
	/// </summary>
	public float damageFrequency;
	public float reloadTime;
	public float prepareShootTime;
	public float moveTime;

	// percent
	public int goldMedalChance;
	/// <summary>
	/// Percent chances per kill: TANK_1 has 10 for gold, 30 for silver and 50 for bronze.
	/// </summary>
	public int silverMedalChance;
	public int bronzeMedalChance;

	/// <summary>
	/// Parameters follow the column order listed above UnitFactory.types.
	/// </summary>
	public UnitType(UnitNameEnum name, UnitTypeEnum type, UnitActivityEnum activity, UnitFireTypeEnum fireType,
		int baseLife, float baseSpeed, int baseDamage, int specialDamage, int shotCount,
		float damageFrequency, float reloadTime, float prepareShootTime, float moveTime,
		int goldMedalChance, int silverMedalChance, int bronzeMedalChance) {
		this.name = name;
		this.type = type;
		this.activity = activity;
		this.fireType = fireType;
		this.baseLife = baseLife;
		this.baseSpeed = baseSpeed;
		this.baseDamage = baseDamage;
		this.specialDamage = specialDamage;
		this.shotCount = shotCount;
		this.damageFrequency = damageFrequency;
		this.reloadTime = reloadTime;
		this.prepareShootTime = prepareShootTime;
		this.moveTime = moveTime;
		this.goldMedalChance = goldMedalChance;
		this.silverMedalChance = silverMedalChance;
		this.bronzeMedalChance = bronzeMedalChance;
	}
}
