/// <summary>
/// Kinds of slot, and of the items that fit them.
/// </summary>
public enum SlotTypeEnum {
	NONE,
	MACHINE_GUN,
	ARTILLERY,
	SPECIAL_WEAPON,
	BUNKER_MOD
}
