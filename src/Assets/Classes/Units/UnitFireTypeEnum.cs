/// <summary>
/// Bullet: one shot a reload (the shoot animation plays once). TANK: a steady fire at damageFrequency.
/// </summary>
public enum UnitFireTypeEnum {
	Bullet,
	TANK
}
