using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gives the game's data files (Levels, ShopItems, Slots) as text, read from Resources/&lt;name&gt;.xml.
/// </summary>
public static class XmlNetLoader {
	static readonly string[] names = { "Levels", "ShopItems", "Slots" };
	static Dictionary<string, string> files = new Dictionary<string, string>();

	public static bool IsLoaded(string name) {
		return Read(name) != null;
	}

	public static string GetFile(string name) {
		return Read(name);
	}

	/// <summary>Loads every file that is not loaded yet; true when one was.</summary>
	public static bool ForceLoad() {
		bool loadedNow = false;
		foreach (string name in names) {
			loadedNow |= !files.ContainsKey(name) && Read(name) != null;
		}
		return loadedNow;
	}

	static string Read(string name) {
		string text;
		if (!files.TryGetValue(name, out text)) {
			TextAsset asset = Resources.Load(name, typeof(TextAsset)) as TextAsset;
			if (asset == null) {
				return null;
			}
			text = files[name] = asset.text;
		}
		return text;
	}
}
