// Part of the Unity engine stand-in: physics as state plus ray and capsule queries against box colliders.
// Nothing is simulated and no collision or trigger message is raised by the engine.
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
		public Rigidbody connectedBody { get; set; }
	}

	public class FixedJoint : Joint { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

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

	// What OnCollisionEnter/Stay receive; built by whoever plays the physics engine's part (a test).
	public class Collision
	{
		public Collider collider { get; set; }
		public Transform transform => collider?.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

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
