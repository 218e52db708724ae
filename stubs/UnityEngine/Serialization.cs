// Part of the Unity engine stand-in: what a scene or prefab stores (serialized fields), Instantiate's deep copy,
// and the blanks a scene file would supply for references a scene builder leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

		// The fields Unity would store: on engine types all but [NonSerialized]; on scripts public or [SerializeField] ones.
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
					if (IsEngineType(t) || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Storable(f.FieldType)))
						yield return f;
				}
		}

		static bool Storable(Type t)
		{
			// Arrays of arrays and lists of lists pass this check, whereas Unity does not
			// serialize nested arrays or lists.
			if (t.IsArray) return t.GetArrayRank() == 1 && Storable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Storable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
				(IsEngineType(t) && !typeof(Delegate).IsAssignableFrom(t)) || (t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly);
		}

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, (Vector3 pos, Quaternion rot)? placement)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				// Other non-scene objects get a memberwise copy, so their arrays, lists and
				// serializable class instances stay shared with the original; Unity's Instantiate
				// copies that serialized data.
				var copy = original is Material m ? new Material(m) : original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Engine.suspended++;
			GameObject clone;
			try
			{
				clone = CopyTree(go, map);
				foreach (var pair in map.ToArray())
					if (!(pair.Key is GameObject))
						CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
				clone.name = go.name + "(Clone)";
				if (placement != null)
				{
					clone.transform.localPosition = placement.Value.pos;
					clone.transform.localRotation = placement.Value.rot;
				}
				if (parent != null) clone.transform.SetParent(parent, worldPositionStays || placement != null);
			}
			finally { Engine.suspended--; }
			Engine.RefreshAll(map.Values.OfType<MonoBehaviour>());
			return map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			dst.m_activeSelf = src.m_activeSelf;
			map[src] = dst;
			foreach (var c in src.m_components)
			{
				if (c.m_destroyed) continue;
				map[c] = c is RectTransform ? dst.AddComponent<RectTransform>() : c is Transform ? dst.transform : dst.AddOne(c.GetType());
			}
			foreach (var child in src.transform.m_children)
				CopyTree(child.gameObject, map).transform.SetParent(dst.transform, false);
			return dst;
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(type))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case string _: return v;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList l when v.GetType().IsGenericType:
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) list.Add(CopyValue(e, map));
					return list;
				case IDictionary d:
					var dict = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry e in d) dict[e.Key] = CopyValue(e.Value, map);
					return dict;
				// A copied UnityEvent starts with no listeners here; Unity's Instantiate keeps the
				// persistent listeners stored in the event.
				case Events.UnityEventBase _:
					return Activator.CreateInstance(v.GetType());
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || typeof(Delegate).IsAssignableFrom(t)) return v;
			var copy = t.IsValueType ? v : t.GetConstructor(Fields & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, t, map);
			return copy;
		}

		// A scene file gives every stored reference a value: unset object references get a blank of the field's
		// type named after the field (a child object for components), lists and arrays start empty, strings "".
		// References the scene file sets to None (EngineHost.SetNone) get no blank.
		internal static readonly HashSet<(Component, string)> s_none = new HashSet<(Component, string)>();

		internal static void FillUnset(Component owner, int depth)
		{
			foreach (var f in SerializedFields(owner.GetType()))
			{
				if (f.DeclaringType.Assembly == typeof(Object).Assembly || s_none.Remove((owner, f.Name))) continue;
				var t = f.FieldType;
				var v = f.GetValue(owner);
				if (typeof(Object).IsAssignableFrom(t))
				{
					if ((Object)v == null && depth < 4) f.SetValue(owner, Blank(t, f.Name, owner, depth));
				}
				else if (v != null) continue;
				else if (t == typeof(string)) f.SetValue(owner, "");
				else if (t.IsArray) f.SetValue(owner, Array.CreateInstance(t.GetElementType(), 0));
				else if (!t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null) f.SetValue(owner, Activator.CreateInstance(t));
			}
		}

		static Object Blank(Type t, string name, Component owner, int depth)
		{
			if (t.IsAbstract) return null;
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				var go = new GameObject(name);
				if (owner.transform is RectTransform) go.AddComponent<RectTransform>();
				go.transform.SetParent(owner.transform, false);
				if (t == typeof(GameObject)) return go;
				var c = typeof(Transform).IsAssignableFrom(t) ? (t == typeof(RectTransform) ? go.AddComponent<RectTransform>() : go.transform) : go.AddComponent(t);
				foreach (var added in go.m_components.ToArray()) FillUnset(added, depth + 1);
				return c;
			}
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			var asset = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
			asset.name = name;
			return asset;
		}
	}
}
