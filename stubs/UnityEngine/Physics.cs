// Part of the Unity engine stand-in: the physics engine in its plainest form, and ray and capsule queries against box
// colliders. In each fixed step joints carry their connected bodies, a released body that uses gravity falls onto the
// collider under it, and box colliders that start to touch, keep touching and part raise the collision and trigger
// messages. No forces, no friction, no push between bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

	public struct LayerMask
	{
		// Unity's built-in layers; a name the project uses gets the next free user layer (8 and up), as its
		// layer settings would give it.
		static readonly List<string> s_layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

		public static int NameToLayer(string layerName)
		{
			int i = s_layers.IndexOf(layerName);
			if (i >= 0 && layerName.Length > 0) return i;
			if (s_layers.Count >= 32 || string.IsNullOrEmpty(layerName)) return -1;
			s_layers.Add(layerName);
			return s_layers.Count - 1;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;

		// The body's pose is its transform's (no simulation step in between).
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

	}

	public class Joint : Component
	{
		Rigidbody m_connectedBody;
		Vector3 m_anchor;
		Quaternion m_relative;

		// Held at the pose relative to this object that it had when it was connected; null lets it go.
		public Rigidbody connectedBody
		{
			get { return m_connectedBody; }
			set
			{
				m_connectedBody = value;
				if (value == null) return;
				m_anchor = transform.InverseTransformPoint(value.position);
				m_relative = Quaternion.Inverse(transform.rotation) * value.rotation;
			}
		}

		internal void Hold()
		{
			if (m_connectedBody == null) return;
			m_connectedBody.position = transform.TransformPoint(m_anchor);
			m_connectedBody.rotation = transform.rotation * m_relative;
		}
	}

	public class FixedJoint : Joint { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

		// The rigidbody on this object or the nearest one above it.
		internal Rigidbody Body
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var body = t.GetComponent<Rigidbody>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal virtual bool Cast(Ray ray, float inflate, out RaycastHit hit)
		{
			hit = default;
			return false;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2; } }

		public override Bounds bounds
		{
			get
			{
				var m = transform.localToWorldMatrix;
				var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return b;
			}
		}

		// Slab test in the box's own space; inflate widens the box by a world distance (for capsule sweeps).
		// A ray starting inside the box does not hit it, as in Unity.
		internal override bool Cast(Ray ray, float inflate, out RaycastHit hit)
		{
			hit = default;
			var toLocal = transform.worldToLocalMatrix;
			var o = toLocal.MultiplyPoint3x4(ray.origin);
			var d = toLocal.MultiplyVector(ray.direction);
			var scale = transform.lossyScale;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0;
			float sign = 1;
			for (int i = 0; i < 3; i++)
			{
				float half = Math.Abs(size[i]) / 2 + (scale[i] != 0 ? inflate / Math.Abs(scale[i]) : 0);
				float lo = center[i] - half, hi = center[i] + half;
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				float s = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Math.Min(tmax, t2);
			}
			if (tmin > tmax || tmin < 0) return false;
			var n = Vector3.zero;
			n[axis] = sign;
			var normal = new Vector3(toLocal.m00 * n.x + toLocal.m10 * n.y + toLocal.m20 * n.z,
				toLocal.m01 * n.x + toLocal.m11 * n.y + toLocal.m21 * n.z,
				toLocal.m02 * n.x + toLocal.m12 * n.y + toLocal.m22 * n.z).normalized;
			hit = new RaycastHit { point = ray.GetPoint(tmin) - normal * inflate, normal = normal, distance = tmin, collider = this };
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	// What OnCollisionEnter/Stay/Exit receive: the other collider.
	public class Collision
	{
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float Gravity = 9.81f, ContactOffset = 0.01f;

		// The project's layer collision matrix: pairs of layers that neither touch nor hold each other up.
		static readonly bool[,] s_ignored = new bool[32, 32];
		static Dictionary<(int, int), (Collider a, Collider b, bool trigger)> s_contacts = new Dictionary<(int, int), (Collider, Collider, bool)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			s_ignored[layer1, layer2] = s_ignored[layer2, layer1] = ignore;
		}

		internal static void Reset() { s_contacts.Clear(); }

		// A box collider as this step sees it: its world centre, half axes and bounding box.
		class Shape
		{
			public BoxCollider collider;
			public Rigidbody body;
			public int layer;
			public Vector3 center, min, max;
			public Vector3[] axes;
			public Falling fall;
			public float reach;
		}

		// A body that falls this step: its lowest point, the highest support found under it, its velocity.
		class Falling
		{
			public float bottom, floor = float.NegativeInfinity;
			public Vector3 velocity;
		}

		static List<Shape> Shapes()
		{
			var shapes = new List<Shape>();
			foreach (var c in Object.FindObjectsOfType<BoxCollider>())
			{
				if (!c.enabled) continue;
				var m = c.transform.localToWorldMatrix;
				var s = new Shape { collider = c, body = c.Body, layer = c.gameObject.layer, center = m.MultiplyPoint3x4(c.center) };
				s.axes = new[] { m.MultiplyVector(new Vector3(c.extents.x, 0, 0)), m.MultiplyVector(new Vector3(0, c.extents.y, 0)), m.MultiplyVector(new Vector3(0, 0, c.extents.z)) };
				var e = Vector3.zero;
				foreach (var a in s.axes) e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
				s.min = s.center - e;
				s.max = s.center + e;
				shapes.Add(s);
			}
			return shapes;
		}

		// The pairs whose boxes, widened by margin and reaching down by their reach, overlap: a sweep along x.
		static List<(Shape a, Shape b)> Near(List<Shape> shapes, float margin)
		{
			var near = new List<(Shape, Shape)>();
			shapes.Sort((a, b) => a.min.x.CompareTo(b.min.x));
			for (int i = 0; i < shapes.Count; i++)
				for (int j = i + 1; j < shapes.Count && shapes[j].min.x <= shapes[i].max.x + margin; j++)
				{
					Shape a = shapes[i], b = shapes[j];
					if (a.min.y - a.reach <= b.max.y + margin && b.min.y - b.reach <= a.max.y + margin && a.min.z <= b.max.z + margin && b.min.z <= a.max.z + margin)
						near.Add((a, b));
				}
			return near;
		}

		// One fixed step: joints, then falling bodies, then contacts.
		internal static void Step(float dt)
		{
			var joints = Object.FindObjectsOfType<Joint>();
			foreach (var joint in joints) joint.Hold();
			Fall(Shapes(), new HashSet<Rigidbody>(joints.Select(j => j.connectedBody).Where(b => b != null)), dt);
			Touch(Shapes());
		}

		// A dynamic body that uses gravity and no joint holds falls until its lowest point lies on the highest collider
		// whose footprint overlaps its own, and stops there.
		static void Fall(List<Shape> shapes, HashSet<Rigidbody> held, float dt)
		{
			var falling = new List<(Rigidbody body, Falling fall)>();
			foreach (var group in shapes.Where(s => s.body != null).GroupBy(s => s.body).ToList())
			{
				var body = group.Key;
				if (body.isKinematic || !body.useGravity || held.Contains(body)) continue;
				var fall = new Falling { bottom = group.Min(s => s.min.y), velocity = body.velocity };
				fall.velocity.y -= Gravity * dt;
				foreach (var s in group)
				{
					s.fall = fall;
					s.reach = Math.Max(-fall.velocity.y * dt, 0);
				}
				falling.Add((body, fall));
			}
			foreach (var (a, b) in Near(shapes, ContactOffset))
			{
				Support(a, b);
				Support(b, a);
			}
			foreach (var (body, fall) in falling)
			{
				float drop = Math.Max(-fall.velocity.y * dt, 0);
				if (fall.bottom - drop <= fall.floor)
				{
					drop = fall.bottom - fall.floor;
					fall.velocity = Vector3.zero;
				}
				body.velocity = fall.velocity;
				if (drop != 0) body.position -= new Vector3(0, drop, 0);
			}
		}

		// b holds up the falling body of a where it lies under it, their footprints overlapping.
		static void Support(Shape a, Shape b)
		{
			if (a.fall == null || a.body == b.body || b.collider.isTrigger || s_ignored[a.layer, b.layer] || b.max.y > a.fall.bottom + ContactOffset) return;
			if (a.min.x < b.max.x - ContactOffset && b.min.x < a.max.x - ContactOffset && a.min.z < b.max.z - ContactOffset && b.min.z < a.max.z - ContactOffset)
				a.fall.floor = Math.Max(a.fall.floor, b.max.y);
		}

		// Separating-axis test of the two boxes, each widened by margin.
		static bool Touches(Shape a, Shape b, float margin)
		{
			var d = b.center - a.center;
			for (int i = 0; i < 15; i++)
			{
				var axis = i < 3 ? a.axes[i] : i < 6 ? b.axes[i - 3] : Vector3.Cross(a.axes[(i - 6) / 3], b.axes[(i - 6) % 3]);
				float length = axis.magnitude;
				if (length < 1e-6f) continue;
				float reach = 2 * margin * length;
				for (int k = 0; k < 3; k++) reach += Math.Abs(Vector3.Dot(a.axes[k], axis)) + Math.Abs(Vector3.Dot(b.axes[k], axis));
				if (Math.Abs(Vector3.Dot(d, axis)) > reach) return false;
			}
			return true;
		}

		// Pairs report as Unity reports them: at least one rigidbody; two kinematic or static bodies only as triggers.
		static void Touch(List<Shape> shapes)
		{
			var now = new Dictionary<(int, int), (Collider a, Collider b, bool trigger)>();
			foreach (var (a, b) in Near(shapes, 2 * ContactOffset))
			{
				if (a.body == b.body || s_ignored[a.layer, b.layer]) continue;
				bool trigger = a.collider.isTrigger || b.collider.isTrigger;
				if (!trigger && (a.body == null || a.body.isKinematic) && (b.body == null || b.body.isKinematic)) continue;
				if (!Touches(a, b, ContactOffset)) continue;
				int i = a.collider.GetInstanceID(), j = b.collider.GetInstanceID();
				now[i < j ? (i, j) : (j, i)] = (a.collider, b.collider, trigger);
			}
			var before = s_contacts;
			s_contacts = now;
			foreach (var pair in now) Report(pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key)) Report(pair.Value, "Exit");
		}

		static void Report((Collider a, Collider b, bool trigger) pair, string phase)
		{
			Report(pair.a, pair.b, pair.trigger, phase);
			Report(pair.b, pair.a, pair.trigger, phase);
		}

		// A collision to the collider's rigidbody's object (the collider's own without one), a trigger to both.
		static void Report(Collider self, Collider other, bool trigger, string phase)
		{
			if (self == null || other == null) return;
			var body = self.Body;
			var targets = body == null ? new[] { self.gameObject } : !trigger ? new[] { body.gameObject } :
				body.gameObject != self.gameObject ? new[] { self.gameObject, body.gameObject } : new[] { self.gameObject };
			Engine.Send(targets, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? other : new Collision { collider = other }, SendMessageOptions.DontRequireReceiver);
		}

		static IEnumerable<Collider> Colliders(int layerMask) =>
			Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool any = false;
			foreach (var c in Colliders(layerMask))
				if (c.Cast(ray, 0, out var h) && h.distance <= maxDistance && (!any || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					any = true;
				}
			return any;
		}

		// The capsule is swept as rays from points along its axis against the boxes widened by the radius.
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
			float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default;
			bool any = false;
			int samples = Mathf.Clamp(Mathf.CeilToInt(Vector3.Distance(point1, point2) / Math.Max(radius, 1e-3f)) + 1, 2, 32);
			foreach (var c in Colliders(layerMask))
				for (int i = 0; i < samples; i++)
				{
					var ray = new Ray(Vector3.Lerp(point1, point2, i / (samples - 1f)), direction);
					if (c.Cast(ray, radius, out var h) && h.distance <= maxDistance && (!any || h.distance < hitInfo.distance))
					{
						hitInfo = h;
						any = true;
					}
				}
			return any;
		}
	}
}
