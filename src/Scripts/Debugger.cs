using UnityEngine;

/// <summary>
/// Debug log of the game's own messages.
/// </summary>
public static class Debugger {
	public static void Log(object message) {
		// Logs at Unity's info level, not as a warning or error.
		Debug.Log(message);
	}
}
