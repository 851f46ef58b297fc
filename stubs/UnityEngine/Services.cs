// Stand-in for UnityEngine's services: Time, Input, Screen, Application, Resources, TextAsset, PlayerPrefs,
// Debug, WWW and Social. Time moves a fixed step a frame; Input holds what the host sets for the frame;
// Resources and WWW read files under Application.dataPath/Resources, with blank placeholders for missing art;
// PlayerPrefs live in a key/value file. Written from what the game's scripts call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 30f;
		public static float deltaTime { get { return Step; } }
		public static float time { get; private set; }
		/// <summary>
		/// Gives game time stepped by Time.Step, not wall-clock time as Unity's
		/// realtimeSinceStartup does.
		/// </summary>
		public static float realtimeSinceStartup { get { return time; } }
		public static int frameCount { get; private set; }
		internal static void Advance() { frameCount++; time += Step; }
		internal static void Reset() { frameCount = 0; time = 0; }
	}

	public enum KeyCode
	{
		Escape, Menu, LeftArrow, RightArrow, UpArrow, M, O, R, S, T, Y
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static bool down, up;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }

		/// <summary>
		/// Only button 0 is ever reported, unlike Unity, which reports the other mouse buttons too.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
		/// <summary>
		/// The index i is ignored and the one touch is built from the mouse, its phase Moved
		/// whenever no press or release is set for the frame; Unity reads the real touch at that
		/// index.
		/// </summary>
		public static Touch GetTouch(int i)
		{
			return new Touch { fingerId = 0, position = mousePosition, phase = down ? TouchPhase.Began : up ? TouchPhase.Ended : TouchPhase.Moved };
		}

		// ---------- host-facing: what the pointer and keys do in the next frame ----------
		public static void MoveTo(float x, float y) { mousePosition = new Vector3(x, y, 0); }
		public static void Press(float x, float y) { MoveTo(x, y); down = true; }
		public static void Release(float x, float y) { MoveTo(x, y); up = true; }
		public static void KeyDown(KeyCode k) { keysDown.Add(k); }
		public static void KeyUp(KeyCode k) { keysUp.Add(k); }
		internal static void EndFrame() { down = up = false; keysDown.Clear(); keysUp.Clear(); }
		internal static void Reset() { EndFrame(); mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width = 640, height = 960;
	}

	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer
	}

	public static class Application
	{
		/// <summary>
		/// Always LinuxPlayer, whatever the host runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate;
		/// <summary>The folder that holds Resources/; the host may point it elsewhere.</summary>
		public static string dataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string loadedLevelName { get; internal set; }

		public static void LoadLevel(string name) { Engine.LoadScene(name); }
		/// <summary>
		/// Only logs the URL, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[open URL] " + url); }
		/// <summary>
		/// Only logs, where Unity quits the player.
		/// </summary>
		public static void Quit() { Debug.Log("[quit]"); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		static readonly string[] textKinds = { ".xml", ".txt", ".bytes", ".json" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string root = Path.Combine(Application.dataPath, "Resources", path);
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in textKinds)
					if (File.Exists(root + ext))
						return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(root + ext) };
			// art is not shipped: a blank placeholder of the asked-for kind
			if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(64, 64) { name = path };
			if (type == typeof(Material)) return new Material { name = path };
			if (type == typeof(AudioClip)) return new AudioClip { name = path };
			if (type == typeof(Font)) return new Font { name = path };
			return null;
		}
	}

	public class WWW
	{
		public string url, error, text;
		public bool isDone = true;
		/// <summary>
		/// The file is read at once in the constructor and isDone starts true, so the request is
		/// finished as soon as it is made; only local paths are read, where Unity fetches the URL
		/// asynchronously.
		/// </summary>
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			if (File.Exists(path)) text = File.ReadAllText(path);
			else error = "file not found: " + path;
		}
		public Texture2D texture { get { return new Texture2D(64, 64) { name = url }; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string file;

		/// <summary>Host-facing: the file the preferences are read from and saved to.</summary>
		public static string FilePath
		{
			get { return file; }
			set { file = value; values = null; }
		}

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (file != null && File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { int v; return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { float v; return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }

		static string Escape(string s) { return s.Replace("%", "%25").Replace("\t", "%09").Replace("\n", "%0A").Replace("\r", "%0D"); }

		public static void Save()
		{
			if (file == null) return;
			File.WriteAllLines(file, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
	}

	public static class Debug
	{
		/// <summary>Host-facing: where log lines go.</summary>
		public static Action<string> Output = Console.WriteLine;
		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { Output("[warning] " + message); }
		public static void LogError(object message) { Output("[error] " + message); }
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	/// <summary>Sign-in and leaderboards: nobody is signed in here unless a test's own call signs in.</summary>
	public static class Social
	{
		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return signedIn; } }
			public void Authenticate(Action<bool> callback) { Engine.NextFrame(() => callback(signedIn)); }
		}
		static bool signedIn;
		public static ILocalUser localUser { get { return new LocalUser(); } }

		/// <summary>Test-facing: the next Authenticate succeeds (or not).</summary>
		public static void SignInForTest(bool value) { signedIn = value; }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (signedIn) Debug.Log("[leaderboard " + board + "] score " + score);
			callback(signedIn);
		}
		public static void ShowLeaderboardUI() { Debug.Log("[leaderboard] shown"); }
	}
}
