/// <summary>
/// What a unit does; UnitGroup.Init gives Kamikaze, Shooting and MovingAndShooting their own group
/// activities, and any other value gets the moving one.
/// </summary>
public enum UnitActivityEnum {
	Moving,
	Shooting,
	MovingAndShooting,
	Kamikaze,
	Truck
}
