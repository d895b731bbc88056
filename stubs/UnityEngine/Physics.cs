// Stand-in for the game engine's physics (UnityEngine), plain: bodies move by their velocity, colliders are boxes
// aligned to the world axes, and overlaps give trigger and collision messages. No gravity, no collision response.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public RigidbodyConstraints constraints;
		public float mass = 1f;
		Vector3 dv;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => dv += Change(force, mode);
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
		// The computed centre: these bodies hold their mass at their origin.
		public void ResetCenterOfMass() => centerOfMass = Vector3.zero;

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f / mass * Host.FrameTime;
				case ForceMode.Acceleration: return f * Host.FrameTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		internal void Step(float dt)
		{
			// Velocity and angular velocity never decay here, unlike Unity, whose bodies lose
			// speed to drag and angular drag, the latter 0.05 by default.
			velocity += dv;
			dv = Vector3.zero;
			Vector3 move = velocity * dt;
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) move.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) move.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) move.z = 0f;
			if (move != Vector3.zero) transform.position += move;
			Vector3 w = angularVelocity;
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			if (w != Vector3.zero) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

		internal bool Live => !destroyed && enabled && go.activeInHierarchy && !(this is WheelCollider);

		// The world box: the collider's box turned by the transform, then enclosed in a box aligned to the world axes.
		internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 h = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
			Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			min = c - e;
			max = c + e;
		}
	}

	public class WheelCollider : Collider { }

	public class Collision
	{
		public Collider collider;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		internal static Dictionary<(int, int), (Collider, Collider)> contacts = new Dictionary<(int, int), (Collider, Collider)>();
		// The colliders found by this frame's step; queries skip those gone since.
		internal static List<Collider> colliders = new List<Collider>();

		static List<T> Live<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Host.objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) if (c is T t && !c.destroyed && (!(c is Collider col) || col.Live)) list.Add(t);
			}
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Live<Rigidbody>()) body.Step(dt);
			List<Collider> cols = colliders = Live<Collider>();
			int n = cols.Count;
			Vector3[] min = new Vector3[n], max = new Vector3[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++) { cols[i].Bounds(out min[i], out max[i]); bodies[i] = cols[i].attachedRigidbody; }
			Dictionary<(int, int), (Collider, Collider)> now = new Dictionary<(int, int), (Collider, Collider)>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					if (bodies[i] == null && bodies[j] == null || ReferenceEquals(bodies[i], bodies[j])) continue;
					if (min[i].x < max[j].x && max[i].x > min[j].x && min[i].y < max[j].y && max[i].y > min[j].y && min[i].z < max[j].z && max[i].z > min[j].z)
					{
						Collider a = cols[i], b = cols[j];
						now[a.id < b.id ? (a.id, b.id) : (b.id, a.id)] = (a, b);
					}
				}
			}
			List<(Collider, Collider)> enter = new List<(Collider, Collider)>(), exit = new List<(Collider, Collider)>();
			foreach (KeyValuePair<(int, int), (Collider, Collider)> kv in now) if (!contacts.ContainsKey(kv.Key)) enter.Add(kv.Value);
			foreach (KeyValuePair<(int, int), (Collider, Collider)> kv in contacts)
			{
				// A collider that went inactive or was destroyed leaves its pairs without a message.
				if (!now.ContainsKey(kv.Key) && kv.Value.Item1.Live && kv.Value.Item2.Live) exit.Add(kv.Value);
			}
			contacts = now;
			foreach ((Collider a, Collider b) in enter) Notify(a, b, "Enter");
			foreach ((Collider a, Collider b) in exit) Notify(a, b, "Exit");
		}

		/// <summary>
		/// Solid pairs get only OnCollisionEnter, and no pair gets a Stay message, unlike Unity,
		/// which also sends OnCollisionStay, OnCollisionExit and OnTriggerStay.
		/// </summary>
		static void Notify(Collider a, Collider b, string phase)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Deliver(a, "OnTrigger" + phase, b);
				Deliver(b, "OnTrigger" + phase, a);
			}
			else if (phase == "Enter")
			{
				Deliver(a, "OnCollisionEnter", new Collision { collider = b });
				Deliver(b, "OnCollisionEnter", new Collision { collider = a });
			}
		}

		static void Deliver(Collider self, string message, object arg)
		{
			Rigidbody body = self.attachedRigidbody;
			foreach (GameObject target in body == null || body.go == self.go ? new[] { self.go } : new[] { self.go, body.go })
			{
				foreach (Component c in target.components.ToArray())
					if (c is Behaviour b && b.enabled && target.activeInHierarchy && !c.destroyed) Host.Send(c, message, arg);
			}
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = direction.normalized;
			foreach (Collider c in Time.timeScale > 0f ? colliders : Live<Collider>())
			{
				if (!c.Live || (layerMask & (1 << c.go.layer)) == 0) continue;
				c.Bounds(out Vector3 min, out Vector3 max);
				if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y && origin.z >= min.z && origin.z <= max.z) continue;
				float t0 = 0f, t1 = maxDistance;
				if (Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) && Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1) && Slab(origin.z, d.z, min.z, max.z, ref t0, ref t1)) return true;
			}
			return false;
		}

		static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			if (a > b) { float t = a; a = b; b = t; }
			t0 = Mathf.Max(t0, a);
			t1 = Mathf.Min(t1, b);
			return t0 <= t1;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> hits = new List<Collider>();
			foreach (Collider c in Live<Collider>())
			{
				c.Bounds(out Vector3 min, out Vector3 max);
				Vector3 p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if ((p - position).sqrMagnitude <= radius * radius) hits.Add(c);
			}
			return hits.ToArray();
		}
	}
}
