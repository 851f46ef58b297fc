// Stand-in for the Unity player loop, with the small host-facing API that only host/ and tests call:
// register scene builders, load the first scene, run frames, mark prefabs. Messages go out in Unity's order:
// Awake (once the scene is built, or at once at run time), Start before the first Update, triggers,
// Update, Invoke and coroutines, LateUpdate, then destruction and scene loads at the end of the frame.
// An exception in a script is logged, as in Unity, and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invocations = new List<Invocation>();
		static readonly List<KeyValuePair<float, Object>> doomed = new List<KeyValuePair<float, Object>>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly List<Action> nextFrame = new List<Action>();
		static int building;
		static string pendingScene;

		class Invocation { public MonoBehaviour owner; public string method; public float at, rate; }

		/// <summary>Called with the name of each scene once it is built.</summary>
		public static event Action<string> SceneLoaded;
		/// <summary>Called once a scene is asked for that no builder holds.</summary>
		public static event Action<string> SceneMissing;
		/// <summary>What becomes of an exception in a script: logged, as Unity does, and the frame goes on. Tests rethrow it.</summary>
		public static Action<Exception> ScriptError = e => Debug.LogError(e.GetType().Name + ": " + e.Message);

		// ---------- host-facing ----------

		/// <summary>Forgets every object, builder, input and timer: a fresh engine.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invocations.Clear(); doomed.Clear(); builders.Clear(); nextFrame.Clear();
			SceneLoaded = null; SceneMissing = null; pendingScene = null; building = 0;
			Time.Reset(); Input.Reset(); Application.loadedLevelName = "";
		}

		public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

		/// <summary>Builds the named scene at once, as the player does with the first scene.</summary>
		public static void LoadFirstScene(string name) { pendingScene = name; EndOfFrame(); }

		/// <summary>A prefab: kept out of the scene, never sent messages, cloned by Instantiate.</summary>
		public static GameObject MarkPrefab(GameObject go)
		{
			foreach (Transform t in go.transform.Hierarchy()) { t.gameObject.isPrefab = true; objects.Remove(t.gameObject); }
			foreach (Component c in go.GetComponentsInChildren<Component>(true)) if (c is MonoBehaviour) behaviours.RemoveAll(x => ReferenceEquals(x, c));
			return go;
		}

		public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / Time.deltaTime)); }
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Step(); }

		public static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }

		// ---------- the frame ----------

		public static void Step()
		{
			Time.Advance();
			List<Action> due = nextFrame.ToList();
			nextFrame.Clear();
			due.ForEach(a => a());
			Physics.SendTriggers();
			foreach (MonoBehaviour b in Runnable()) if (!b.started) { b.started = true; Send(b, "Start"); }
			foreach (MonoBehaviour b in Runnable()) if (b.started) Send(b, "Update");
			RunInvocations();
			RunCoroutines();
			foreach (MonoBehaviour b in Runnable()) if (b.started) Send(b, "LateUpdate");
			EndOfFrame();
			Input.EndFrame();
		}

		static List<MonoBehaviour> Runnable() { return behaviours.Where(b => !b.destroyed && b.awakened && b.enabled && b.gameObject.activeInHierarchy).ToList(); }

		/// <summary>Sends a message to every live behaviour that has it, e.g. OnApplicationPause.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in behaviours.Where(b => !b.destroyed && b.awakened && b.gameObject.activeInHierarchy).ToList()) Send(b, message, args);
		}

		static void EndOfFrame()
		{
			foreach (var d in doomed.Where(d => d.Key <= Time.time).ToList()) { doomed.Remove(d); DestroyNow(d.Value); }
			if (pendingScene == null) return;
			string scene = pendingScene;
			pendingScene = null;
			Action builder;
			if (!builders.TryGetValue(scene, out builder)) { if (SceneMissing != null) SceneMissing(scene); return; }
			foreach (GameObject g in objects.Where(g => g.transform.parent == null && !g.dontDestroy && !g.destroyed).ToList()) DestroyNow(g);
			Application.loadedLevelName = scene;
			building++;
			try { builder(); }
			finally { building--; }
			AwakeAll(objects.ToList());
			if (SceneLoaded != null) SceneLoaded(scene);
		}

		internal static void LoadScene(string name) { pendingScene = name; }

		/// <summary>Runs the action on the next frame, as an answer from outside the game comes.</summary>
		internal static void NextFrame(Action a) { nextFrame.Add(a); }

		// ---------- objects ----------

		internal static void Register(GameObject go) { objects.Add(go); }

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null) return;
			if (!c.gameObject.isPrefab) behaviours.Add(b);
			if (building == 0) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.destroyed || b.awakened || b.gameObject.isPrefab || !b.gameObject.activeInHierarchy) return;
			b.awakened = true;
			Send(b, "Awake");
			if (b.enabled && !b.destroyed) { b.enabledSent = true; Send(b, "OnEnable"); }
		}

		static void AwakeAll(IEnumerable<GameObject> gos)
		{
			foreach (GameObject g in gos.ToList())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Wake(b);
		}

		internal static void ActivationChanged(GameObject go)
		{
			if (go.isPrefab) return;
			foreach (Transform t in go.transform.Hierarchy())
				foreach (MonoBehaviour b in t.gameObject.components.OfType<MonoBehaviour>().ToList())
				{
					if (building == 0) Wake(b);
					EnabledChanged(b);
				}
		}

		internal static void EnabledChanged(Behaviour c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || !b.awakened || b.destroyed) return;
			bool on = b.enabled && b.gameObject.activeInHierarchy;
			if (on == b.enabledSent) return;
			b.enabledSent = on;
			Send(b, on ? "OnEnable" : "OnDisable");
		}

		internal static void Reparented(GameObject go)
		{
			Transform p = go.transform.parent;
			if (p != null && p.gameObject.isPrefab && !go.isPrefab) MarkPrefab(go);
			else if (building == 0) ActivationChanged(go);
		}

		internal static List<Object> FindAll(Type type)
		{
			// Asking for Object itself returns only GameObjects here, while Unity's
			// FindObjectsOfType(typeof(Object)) also returns components and loaded assets.
			if (typeof(GameObject).IsAssignableFrom(type)) return Live().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c)).Cast<Object>().ToList();
		}

		internal static void Destroy(Object o, float delay)
		{
			if (!ReferenceEquals(o, null)) doomed.Add(new KeyValuePair<float, Object>(Time.time + delay, o));
		}

		internal static void DestroyNow(Object o)
		{
			if (ReferenceEquals(o, null) || o.destroyed) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = o as Component;
				// A Transform passed here is only flagged destroyed, so it then compares equal to
				// null while its GameObject lives on. Unity refuses to destroy a Transform and
				// logs an error instead.
				if (c == null || c is Transform) { o.destroyed = true; return; }
				Gone(c);
				c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
				return;
			}
			foreach (Transform t in go.transform.Hierarchy().Reverse().ToList())
			{
				foreach (Component c in t.gameObject.components.ToList()) Gone(c);
				t.gameObject.destroyed = true;
				objects.Remove(t.gameObject);
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static void Gone(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && b.awakened && !b.destroyed)
			{
				if (b.enabledSent) { b.enabledSent = false; Send(b, "OnDisable"); }
				Send(b, "OnDestroy");
			}
			c.destroyed = true;
			if (b != null) behaviours.RemoveAll(x => ReferenceEquals(x, b));
		}

		// ---------- Instantiate ----------

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return CloneAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			building++;
			GameObject copy = CloneTree(src, map);
			copy.name = src.name + "(Clone)";
			copy.transform.position = position ?? src.transform.position;
			copy.transform.rotation = rotation ?? src.transform.rotation;
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			building--;
			if (building == 0) AwakeAll(copy.transform.Hierarchy().Select(t => t.gameObject));
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name);
			go.tag = src.tag; go.layer = src.layer; go.activeSelfFlag = src.activeSelfFlag;
			go.transform.CopyLocal(src.transform);
			map[src] = go; map[src.transform] = go.transform;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				if (n is MonoBehaviour) behaviours.Add((MonoBehaviour)n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children)
				CloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
			return go;
		}

		static Object CloneAsset(Object o)
		{
			if (o is Material) return new Material((Material)o);
			Object n = (Object)Activator.CreateInstance(o.GetType(), true);
			n.name = o.name;
			CopyFields(o, n, new Dictionary<object, object>());
			return n;
		}

		// copies what Unity would serialize: public and [SerializeField] fields, arrays, lists and [Serializable] classes
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			object mapped;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Type t = v.GetType();
			if (v is Array)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) n.Add(CopyValue(e, map));
				return n;
			}
			if (t.IsSerializable && !(v is Delegate))
			{
				object n = FormatterServices.GetUninitializedObject(t);
				CopyFields(v, n, map);
				return n;
			}
			// Other reference types, such as a Dictionary, come back as the same object, so a
			// clone shares them with its original. Unity does not serialize such fields, so its
			// clone keeps whatever its own field initializer gave it.
			return v;
		}

		// ---------- messages ----------

		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[key] = m;
		}

		internal static object Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), name, args.Length);
			if (m == null) return null;
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { ScriptError(e.InnerException); return null; }
		}

		static void Send(MonoBehaviour b, string name, params object[] args)
		{
			if (b.destroyed) return;
			IEnumerator routine = Call(b, name, args) as IEnumerator;
			if (routine != null) StartCoroutine(b, routine);
		}

		// ---------- coroutines and Invoke ----------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine c in coroutines.ToList())
			{
				if (c.done || !c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
				if (c.frame == Time.frameCount || (c.waitFor != null && !c.waitFor.done)) continue;
				if (Time.time + 1e-4f < c.waitUntil) continue;
				Resume(c);
				if (c.done) coroutines.Remove(c);
			}
		}

		static void Resume(Coroutine c)
		{
			c.waitFor = null;
			c.frame = Time.frameCount;
			while (c.stack.Count > 0 && !c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { c.done = true; ScriptError(e); return; }
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
				// Only WaitForSeconds, Coroutine and nested enumerators get special handling. Any
				// other yield, WaitForEndOfFrame included, resumes on the next frame's coroutine
				// pass after Update, whereas Unity resumes WaitForEndOfFrame at the end of the
				// same frame.
				if (y is WaitForSeconds) c.waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is Coroutine) c.waitFor = (Coroutine)y;
				return;
			}
			c.done = true;
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			invocations.Add(new Invocation { owner = owner, method = method, at = Time.time + delay, rate = rate });
		}

		static void RunInvocations()
		{
			foreach (Invocation i in invocations.ToList())
			{
				if (!i.owner) { invocations.Remove(i); continue; }
				if (Time.time + 1e-4f < i.at || !i.owner.gameObject.activeInHierarchy) continue;
				if (i.rate < 0) invocations.Remove(i); else i.at += Mathf.Max(i.rate, Time.deltaTime);
				Call(i.owner, i.method);
			}
		}
	}
}
