/// <summary>
/// Names of all unit kinds, as levels name them.
/// </summary>
public enum UnitNameEnum {
	NONE,
	UNIT_GROUP,
	SOLDIER_1, SOLDIER_2, SOLDIER_3, SOLDIER_4, SOLDIER_5,
	BAZOOKA, GRENADIER, KAMIKAZE, MORTAR,
	ARMOURED_1, ARMOURED_2,
	JEEP_1, JEEP_2,
	KAMIKAZE_TRUCK_1,
	MOUNTED_1, MOUNTED_2,
	TANK_1, TANK_2, TANK_3, TANK_4, TANK_5,
	TRUCK_1, TRUCK_2,
	AaTruck, AaTruckHeadOn, Sherman, Panther, Artillery, Kamikaze, Jeep
}
