// Stand-in for the game engine's host part (UnityEngine): the frame loop that calls the scripts' messages,
// time, input, logging, registered resources and saved preferences. Not the engine, only what the scripts need.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		static Dictionary<(System.Type, string), MethodInfo> methods = new Dictionary<(System.Type, string), MethodInfo>();
		static Dictionary<System.Type, List<FieldInfo>> fields = new Dictionary<System.Type, List<FieldInfo>>();
		// Exceptions thrown by the scripts' messages: logged and skipped, as the engine does.
		public static readonly List<string> Errors = new List<string>();

		/// <summary>
		/// Every frame here lasts a fixed 0.02 s of game time, scaled by timeScale, unlike Unity,
		/// where deltaTime follows the real time each frame took.
		/// </summary>
		public const float FrameTime = 0.02f;

		public static void Run(float seconds)
		{
			int frames = (int)System.Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame()
		{
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.BeginFrame();
			List<Behaviour> live = new List<Behaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray()) if (c is Behaviour b && b.enabled) live.Add(b);
			}
			foreach (Behaviour b in live)
			{
				if (!b.started && Alive(b)) { b.started = true; Send(b, "Start"); }
			}
			if (Time.timeScale > 0f)
			{
				// FixedUpdate runs once per frame here, before Update, with the frame's deltaTime,
				// unlike Unity, which may run it zero or several times a frame at its fixed step.
				Each(live, "FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			Each(live, "Update");
			foreach (Behaviour b in live)
			{
				if (!(b is MonoBehaviour mb) || !Alive(b)) continue;
				// Each running coroutine advances one step per frame after Update, whatever it
				// yielded, unlike Unity, which waits on yielded instructions such as
				// WaitForSeconds.
				foreach (IEnumerator routine in mb.coroutines.ToArray())
				{
					bool more = false;
					try { more = routine.MoveNext(); }
					catch (System.Exception e) { Error(b, "coroutine", e); }
					if (!more) mb.coroutines.Remove(routine);
				}
			}
			Each(live, "LateUpdate");
			FlushDestroy();
			Input.EndFrame();
		}

		// Makes a hierarchy a prefab asset: it never runs nor collides; Instantiate makes live copies of it.
		public static void MakeAsset(GameObject root) => ChangeActivation(root, () => root.asset = true);

		public static void Reset()
		{
			foreach (GameObject go in objects) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
			objects.Clear();
			destroyQueue.Clear();
			Resources.assets.Clear();
			Physics.contacts.Clear();
			Physics.colliders.Clear();
			Errors.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			Time.timeScale = 1f;
			Input.acceleration = Vector3.zero;
			Input.EndFrame();
			Input.BeginFrame();
		}

		static bool Alive(Behaviour b) => !b.destroyed && b.enabled && b.go.activeInHierarchy;

		static void Each(List<Behaviour> live, string message)
		{
			foreach (Behaviour b in live) if (Alive(b)) Send(b, message);
		}

		internal static void Wake(Component c)
		{
			if (!(c is Behaviour b)) return;
			if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
			if (b.enabled && c.go.activeInHierarchy && !c.destroyed) Send(c, "OnEnable");
		}

		// Calls a message by name on the class or the nearest base that declares it, public or not.
		internal static void Send(Component c, string message, object arg = null)
		{
			System.Type type = c.GetType();
			if (!methods.TryGetValue((type, message), out MethodInfo m))
			{
				for (System.Type t = type; t != null && m == null; t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == message && mi.GetParameters().Length <= 1) { m = mi; break; }
					}
				}
				methods[(type, message)] = m;
			}
			if (m == null) return;
			try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Error(c, message, e.InnerException); }
		}

		static void Error(Component c, string message, System.Exception e)
		{
			string text = c.GetType().Name + "." + message + ": " + e.GetType().Name + ": " + e.Message;
			if (!Errors.Contains(text)) System.Console.Error.WriteLine(text + "\n" + e.StackTrace);
			Errors.Add(text);
		}

		// Runs a change of activity or parenting, then sends Awake/OnEnable or OnDisable where it changed.
		internal static void ChangeActivation(GameObject root, System.Action change)
		{
			List<GameObject> list = new List<GameObject>();
			root.transform.Subtree(list);
			bool[] before = new bool[list.Count];
			for (int i = 0; i < list.Count; i++) before[i] = list[i].activeInHierarchy;
			change();
			for (int i = 0; i < list.Count; i++)
			{
				bool now = list[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in list[i].components.ToArray())
				{
					if (now) Wake(c);
					else
					{
						if (c is Behaviour b && b.enabled && b.awoken) Send(c, "OnDisable");
						if (c is MonoBehaviour mb) mb.coroutines.Clear();
					}
				}
			}
		}

		static void FlushDestroy()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue)
				{
					if (o.destroyed) continue;
					if (o is GameObject g)
					{
						List<GameObject> list = new List<GameObject>();
						g.transform.Subtree(list);
						foreach (GameObject x in list)
						{
							foreach (Component c in x.components.ToArray())
								if (c is Behaviour b && b.enabled && b.awoken && x.activeInHierarchy) Send(c, "OnDisable");
						}
						foreach (GameObject x in list)
						{
							x.destroyed = true;
							foreach (Component c in x.components) c.destroyed = true;
							objects.Remove(x);
						}
						if (g.transform.p != null) g.transform.p.children.Remove(g.transform);
					}
					else if (o is Component c && !(c is Transform))
					{
						if (c is Behaviour b && b.enabled && b.awoken && c.go.activeInHierarchy) Send(c, "OnDisable");
						c.destroyed = true;
						c.go.components.Remove(c);
					}
				}
			}
		}

		// Instantiate: copies a hierarchy with its components and field values; references inside it point at the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original is Component oc ? oc.go : original as GameObject;
			if (source == null) throw new System.ArgumentException("Instantiate needs a GameObject or Component");
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject root = CopyTree(source, null, map, pairs);
			root.name = source.name + "(Clone)";
			root.transform.lp = position ?? source.transform.position;
			root.transform.lr = rotation ?? source.transform.rotation;
			root.transform.ls = source.transform.lossyScale;
			foreach ((Component from, Component to) in pairs)
			{
				foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, Map(f.GetValue(from), map));
			}
			List<GameObject> list = new List<GameObject>();
			root.transform.Subtree(list);
			objects.AddRange(list);
			foreach (GameObject go in list)
			{
				foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
			}
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, activeFlag = source.activeFlag };
			Transform t = copy.transform;
			t.lp = source.transform.lp;
			t.lr = source.transform.lr;
			t.ls = source.transform.ls;
			map[source] = copy;
			map[source.transform] = t;
			if (parent != null) { t.p = parent; parent.children.Add(t); }
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)System.Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
				pairs.Add((c, n));
			}
			foreach (Transform child in source.transform.children) CopyTree(child.go, t, map, pairs);
			return copy;
		}

		static List<FieldInfo> Fields(System.Type type)
		{
			if (fields.TryGetValue(type, out List<FieldInfo> list)) return list;
			list = new List<FieldInfo>();
			for (System.Type t = type; t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			}
			fields[type] = list;
			return list;
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is System.Array a && a.Rank == 1)
			{
				System.Array copy = System.Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList l && value.GetType().IsGenericType)
			{
				IList copy = (IList)System.Activator.CreateInstance(value.GetType());
				foreach (object item in l) copy.Add(Map(item, map));
				return copy;
			}
			return value;
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
	}

	/// <summary>
	/// Only a few keys are listed, numbered in order, unlike Unity's KeyCode, whose values follow
	/// character codes (Backspace is 8, A is 97).
	/// </summary>
	public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

	public static class Input
	{
		static HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		// Set by the host, as the phone's accelerometer would.
		public static Vector3 acceleration { get; set; }

		public static void PressKey(KeyCode key) => pending.Add(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);

		internal static void BeginFrame() { down = pending; pending = new HashSet<KeyCode>(); }
		internal static void EndFrame() => down.Clear();
	}

	public static class Debug
	{
		public static void Log(object message) => System.Console.WriteLine(message);
		public static void LogError(object message) => System.Console.Error.WriteLine(message);
		/// <summary>
		/// Both overloads draw nothing, unlike Unity, which draws the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

		// Host side: registers an asset under its path; a GameObject becomes a prefab.
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) Host.MakeAsset(go);
			assets[path] = asset;
		}

		public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> data = new Dictionary<string, string>();
		static System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;

		// The file that keeps the saved game between starts; null keeps it in memory only.
		public static string FilePath;

		public static void Load()
		{
			data.Clear();
			if (FilePath == null || !File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] kv = line.Split('\t');
				if (kv.Length == 2) data[System.Uri.UnescapeDataString(kv[0])] = System.Uri.UnescapeDataString(kv[1]);
			}
		}

		public static void Save()
		{
			// With no FilePath set, nothing is written and the preferences last only while the
			// process runs, unlike Unity, whose Save writes them to disk.
			if (FilePath == null) return;
			string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
			Directory.CreateDirectory(dir);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in data) lines.Add(System.Uri.EscapeDataString(kv.Key) + "\t" + System.Uri.EscapeDataString(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}

		public static bool HasKey(string key) => data.ContainsKey(key);
		public static void DeleteAll() => data.Clear();

		public static void SetInt(string key, int value) => data[key] = "i" + value.ToString(inv);
		public static void SetFloat(string key, float value) => data[key] = "f" + value.ToString("R", inv);
		public static void SetString(string key, string value) => data[key] = "s" + value;

		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i', out string v) ? int.Parse(v, inv) : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f', out string v) ? float.Parse(v, inv) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Get(key, 's', out string v) ? v : defaultValue;

		static bool Get(string key, char type, out string value)
		{
			value = null;
			if (!data.TryGetValue(key, out string s) || s.Length == 0 || s[0] != type) return false;
			value = s.Substring(1);
			return true;
		}
	}
}
