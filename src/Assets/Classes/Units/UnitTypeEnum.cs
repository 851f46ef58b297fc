/// <summary>
/// Unit kind: the unit table marks soldiers Infantry and vehicles Vehicle.
/// </summary>
public enum UnitTypeEnum {
	Infantry,
	Vehicle
}
