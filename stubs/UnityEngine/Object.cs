// Part of the Unity engine stand-in: the base of all engine objects (fake null, names, instantiate, destroy, find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] int m_id = ++s_nextId;
		[NonSerialized] string m_name = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() => m_name;
		internal virtual void SetName(string value) { m_name = value ?? ""; }

		public int GetInstanceID() => m_id;

		// Unity's fake null: a destroyed object compares equal to null.
		static bool IsNull(Object o) => (object)o == null || o.m_destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
		public override int GetHashCode() => m_id;
		public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().FullName})";

		// A fresh identity for a memberwise copy.
		internal Object CloneShallow()
		{
			var c = (Object)MemberwiseClone();
			c.m_id = ++s_nextId;
			return c;
		}

		public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, false, (position, rotation));
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);

		// Destroyed at the end of the frame (after the delay in scaled seconds).
		public static void Destroy(Object obj) => Destroy(obj, 0);
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj)) Engine.destroyQueue.Add((obj, Time.time + t));
		}

		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			// Here a child object marks its root as kept, while Unity's DontDestroyOnLoad only
			// works on root GameObjects and components on them.
			if (go != null) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

		// Active scene objects only, as Unity does; disabled components on active objects count.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (var go in Engine.gameObjects.ToArray())
			{
				if (IsNull(go) || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (var c in go.m_components)
					if (type.IsInstanceOfType(c)) found.Add(c);
			}
			return found.ToArray();
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		/// <summary>
		/// Only one required type is taken here; Unity's RequireComponent also has constructors for
		/// two and three types, stored in m_Type1 and m_Type2.
		/// </summary>
		public RequireComponent(Type type) { m_Type0 = type; }
	}
}
