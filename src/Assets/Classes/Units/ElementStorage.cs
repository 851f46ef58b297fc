using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Default sprite size of each unit kind, taken from its prefab by UnitFactory.
/// </summary>
public static class ElementStorage {
	public static Dictionary<UnitNameEnum, Vector2> sizeLookup = new Dictionary<UnitNameEnum, Vector2>();
}
