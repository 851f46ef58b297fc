/// <summary>
/// The bunker's slots (and the shop's store button, INAPPS). The names are kept in Slots.xml, ShopItems.xml and PlayerPrefs.
/// </summary>
public enum SlotEnum {
	MACHINE_GUN_L,
	MACHINE_GUN_C,
	MACHINE_GUN_R,
	ARTILLERY_L,
	ARTILLERY_R,
	SPECIAL_WEAPON_L,
	SPECIAL_WEAPON_C,
	SPECIAL_WEAPON_R,
	BUNKER_MOD,
	INAPPS
}
