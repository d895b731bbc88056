// Stand-in for the game engine's object model (UnityEngine): objects, game objects, components and transforms.
// Not the engine: just enough for the game's scripts to run on the stand-in frame loop in Host.cs.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class HideInInspector : System.Attribute { }

	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => id;
		public override string ToString() => name;

		public static Object Instantiate(Object original) => Host.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, position, rotation);

		public static void Destroy(Object o) { if (o) Host.destroyQueue.Add(o); }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Host.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is T t) return t;
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		internal bool activeFlag = true;
		internal bool asset;
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			transform = new Transform();
			transform.go = this;
			components.Add(transform);
			if (register) Host.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => activeFlag;
		public bool activeInHierarchy => !destroyed && activeFlag && (transform.p == null ? !asset : transform.p.go.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeFlag == value) return;
			Host.ChangeActivation(this, () => activeFlag = value);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>() => transform.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() => transform.GetComponentsInChildren<T>();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (activeInHierarchy) Host.Wake(c);
			return c;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, started;

		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }

		public T GetComponent<T>() => go.GetComponent<T>();
		/// <summary>
		/// Components on inactive children are found too, unlike Unity, whose
		/// GetComponentInChildren without includeInactive skips inactive game objects.
		/// </summary>
		public T GetComponentInChildren<T>() => transform.FindIn<T>(true);
		/// <summary>
		/// Inactive children are collected too, unlike Unity, whose GetComponentsInChildren without
		/// includeInactive leaves out components on inactive game objects.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			transform.Collect(found);
			return found.ToArray();
		}
		/// <summary>
		/// Inactive game objects up the chain are checked too, unlike Unity, whose
		/// GetComponentInParent without includeInactive returns only components on active ones.
		/// </summary>
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.p)
			{
				T c = t.go.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value) return;
				enabledFlag = value;
				if (!go.activeInHierarchy) return;
				if (value) Host.Wake(this);
				else Host.Send(this, "OnDisable");
			}
		}
	}

	public class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		internal List<IEnumerator> coroutines = new List<IEnumerator>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext()) coroutines.Add(routine);
			return new Coroutine();
		}

	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform p;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 localEulerAngles { get => lr.eulerAngles; set => lr = Quaternion.Euler(value); }
		public Vector3 position { get => p == null ? lp : p.TransformPoint(lp); set => lp = p == null ? value : p.InverseTransformPoint(value); }
		public Quaternion rotation { get => p == null ? lr : p.rotation * lr; set => lr = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 lossyScale => p == null ? ls : Vector3.Scale(p.lossyScale, ls);
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Transform root => p == null ? this : p.root;
		public int childCount => children.Count;
		public Transform GetChild(int i) => children[i];

		public Transform parent { get => p; set => SetParent(value, true); }

		public void SetParent(Transform parent, bool worldPositionStays = true)
		{
			if (p == parent) return;
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			Host.ChangeActivation(go, () =>
			{
				if (p != null) p.children.Remove(this);
				p = parent;
				if (p != null) p.children.Add(this);
			});
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			Vector3 ps = p == null ? Vector3.one : p.lossyScale;
			ls = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
		}

		static float Div(float a, float b) => b == 0f ? a : a / b;

		public Vector3 TransformPoint(Vector3 v)
		{
			Vector3 l = lp + lr * Vector3.Scale(ls, v);
			return p == null ? l : p.TransformPoint(l);
		}

		public Vector3 InverseTransformPoint(Vector3 v)
		{
			Vector3 l = Quaternion.Inverse(lr) * ((p == null ? v : p.InverseTransformPoint(v)) - lp);
			return new Vector3(Div(l.x, ls.x), Div(l.y, ls.y), Div(l.z, ls.z));
		}

		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		public Vector3 TransformDirection(Vector3 d) => rotation * d;

		public void Rotate(Vector3 euler) => lr = lr * Quaternion.Euler(euler);

		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

		public void LookAt(Vector3 target) => LookAt(target, Vector3.up);

		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 dir = target - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		/// <summary>
		/// The self argument is ignored, so the search always begins with this object's own
		/// components.
		/// </summary>
		internal T FindIn<T>(bool self)
		{
			T c = go.GetComponent<T>();
			if (c != null) return c;
			foreach (Transform t in children)
			{
				c = t.FindIn<T>(true);
				if (c != null) return c;
			}
			return default(T);
		}

		internal void Collect<T>(List<T> found)
		{
			foreach (Component c in go.components) if (c is T t && !c.destroyed) found.Add(t);
			foreach (Transform t in children) t.Collect(found);
		}

		internal void Subtree(List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in children) t.Subtree(list);
		}
	}
}
