// The host's input commands and the screen listing that "show" prints.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Tap, Drag and Key each release and then run one more frame, so the game sees the press and the
/// release in separate frames.
/// </summary>
public static class Commands
{
	/// <summary>Runs one command; returns what it has to say (empty for most).</summary>
	public static string Run(string line)
	{
		// Empty entries are removed, so extra spaces between words do no harm; a line of only
		// spaces has no words and gives an empty answer.
		string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return "";
		switch (words[0])
		{
			case "tap":
				// Two numbers that both parse give the point directly; anything else is a name
				// taken from the fifth character on, so "tap 5 Store" fails the second parse and
				// looks up "5 Store".
				Vector2 p = words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x) && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y) ? new Vector2(x, y) : Locate(line.Substring(4).Trim());
				Tap(p.x, p.y);
				return "";
			case "drag":
				// This needs four numbers; with fewer words it throws, and the exception leaves
				// Run.
				Drag(ParseFloat(words[1]), ParseFloat(words[2]), ParseFloat(words[3]), ParseFloat(words[4]));
				return "";
			case "key":
				// Key names are matched without regard to case, so "key escape" works; an unknown
				// name throws.
				Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				return "";
			case "wait":
				Engine.RunSeconds(ParseFloat(words[1]));
				return "";
			case "show":
				return Show();
			default:
				throw new ArgumentException("unknown command: " + words[0]);
		}
	}

	static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Tap(float x, float y)
	{
		Input.Press(x, y);
		Engine.RunFrames(1);
		Input.Release(x, y);
		Engine.RunFrames(1);
	}

	public static void Drag(float x1, float y1, float x2, float y2)
	{
		Input.Press(x1, y1);
		Engine.RunFrames(1);
		// Each of the ten steps is followed by a frame, and at i = 10 the pointer lands exactly on
		// the end point. From (0, 0) to (100, 0) it passes x = 10, 20 … 100, in thirteen frames in
		// all.
		for (int i = 1; i <= 10; i++)
		{
			Input.MoveTo(x1 + (x2 - x1) * i / 10, y1 + (y2 - y1) * i / 10);
			Engine.RunFrames(1);
		}
		Input.Release(x2, y2);
		Engine.RunFrames(1);
	}

	public static void Key(KeyCode key)
	{
		Input.KeyDown(key);
		Engine.RunFrames(1);
		Input.KeyUp(key);
		Engine.RunFrames(1);
	}

	/// <summary>Where a named object, or a UI text, is on screen (pixels from the bottom left).</summary>
	public static Vector2 Locate(string name)
	{
		// A scene object with the exact name wins; UI texts are searched only when none is found.
		GameObject go = GameObject.Find(name);
		if (go != null) return ScreenOf(go.transform.position);
		UITextInstance text = UITexts().FirstOrDefault(t => t.text == name);
		if (text != null) return UIScreen(text, true);
		throw new ArgumentException("nothing called " + name + " on screen");
	}

	public static Vector2 ScreenOf(Vector3 world)
	{
		Camera cam = Camera.main ?? Camera.allCameras.FirstOrDefault(); // in a tutorial its own camera shows the field
		// With no camera at all, the point is (0, 0).
		return cam == null ? Vector2.zero : (Vector2)cam.WorldToScreenPoint(world);
	}

	static Vector2 UIScreen(UIObject o, bool center)
	{
		Vector2 p = o.screenPosition;
		// Half the size is added before the flip: position (100, 50), width 40, height 20 and a
		// 960-pixel screen give (120, 60), then (120, 900).
		if (center) p += new Vector2(o.width / 2, o.height / 2);
		return new Vector2(p.x, Screen.height - p.y);
	}

	static System.Collections.Generic.IEnumerable<UITextInstance> UITexts()
	{
		return UnityEngine.Object.FindObjectsOfType<UIToolkit>().SelectMany(t => t.Elements).OfType<UITextInstance>()
			.Where(t => t.visible && !string.IsNullOrEmpty(t.text.Trim()));
	}

	static bool OnScreen(Vector2 p) { return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height; }

	static string At(Vector2 p) { return string.Format(CultureInfo.InvariantCulture, "({0:0}, {1:0})", p.x, p.y); }

	static void Line(StringBuilder s, string kind, Vector2 p, string what)
	{
		// Points off the screen are dropped, and each line break in the text becomes " / ", so
		// every entry keeps to one line.
		if (OnScreen(p)) s.AppendLine("  " + kind + " " + At(p) + " " + what.Trim().Replace("\n", " / "));
	}

	/// <summary>A shop slot's icon and its NEW badge, where shown.</summary>
	static string SlotMarks(SlotButton slot)
	{
		// This gives the icon's current animation name when the icon is shown, and " NEW" when the
		// badge is shown.
		if (slot == null || slot.icon.GetCurAnim() == null) return "";
		return (slot.icon.IsHidden() ? "" : " icon " + slot.icon.GetCurAnim().name) + (slot.newBadge.IsHidden() ? "" : " NEW");
	}

	/// <summary>The scene, the visible texts and the tappable buttons, with their screen positions.</summary>
	public static string Show()
	{
		StringBuilder s = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
		{
			Renderer r = t.renderer;
			// Blank texts are skipped, and so are those with a disabled renderer or a fully
			// transparent material; a text with no renderer is still listed.
			if (string.IsNullOrEmpty(t.text.Trim()) || (r != null && (!r.enabled || r.sharedMaterial != null && r.sharedMaterial.color.a <= 0))) continue;
			Line(s, "text", ScreenOf(t.transform.position), t.text);
		}
		foreach (UITextInstance t in UITexts())
			Line(s, "text", UIScreen(t, true), t.text);
		foreach (string tag in new[] { "Button", "Enemy", "Medal" })
			foreach (GameObject b in GameObject.FindGameObjectsWithTag(tag))
			{
				AutoSpriteBase sprite = b.GetComponent<AutoSpriteBase>();
				BaseUnit unit = b.GetComponent<BaseUnit>();
				// Hidden sprites and dead units are left out; each line's kind is the tag in lower
				// case.
				if ((sprite != null && sprite.IsHidden()) || (unit != null && unit.dead)) continue;
				Line(s, tag.ToLower(), ScreenOf(b.transform.position), unit != null ? unit.typeName + " life " + unit.Life : b.name + SlotMarks(b.GetComponent<SlotButton>()));
			}
		// Only in LevelSelect, star sprites that are not "off" are grouped by parent, and each
		// group gives one line at its first star with its count.
		if (Application.loadedLevelName == "LevelSelect")
			foreach (var row in UnityEngine.Object.FindObjectsOfType<PackedSprite>().Where(p => p.name.StartsWith("Star") && !p.IsHidden() && p.color.a > 0 && p.GetCurAnim()?.name != "off").GroupBy(p => p.transform.parent))
				Line(s, "stars", ScreenOf(row.First().transform.position), row.Count().ToString());
		// Visible, enabled UI buttons are named by their in-app item, their shop item's id or,
		// failing both, their image name.
		foreach (UIButton b in UnityEngine.Object.FindObjectsOfType<UIToolkit>().SelectMany(t => t.Elements).OfType<UIButton>().Where(b => b.visible && !b.disabled))
			Line(s, "button", UIScreen(b, true), b is UIInAppItem ? ((UIInAppItem)b).shopItem : b is UIShopItem ? ((UIShopItem)b).shopItem.id : b.imageName);
		return s.ToString().TrimEnd();
	}
}
