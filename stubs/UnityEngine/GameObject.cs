// Part of the Unity engine stand-in: game objects, their components, activation, tags, layers and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_activeSelf = true, m_dontDestroy, m_asset;
		[NonSerialized] internal Transform m_transform;
		int m_layer;
		string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Engine.gameObjects.Add(this);
			Engine.createdDuringLoad?.Add(this);
			m_transform = new Transform();
			Attach(m_transform);
			foreach (var t in components) AddComponent(t);
		}

		internal void Attach(Component c)
		{
			c.m_gameObject = this;
			m_components.Add(c);
		}

		public Transform transform => m_transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any integer is stored here. Unity logs an error and keeps the old layer for a value
		/// outside 0 to 31.
		/// </summary>
		public int layer { get { return m_layer; } set { m_layer = value; } }
		/// <summary>
		/// Any string is taken as a tag here. Unity throws for a tag that is not defined in the
		/// project.
		/// </summary>
		public string tag { get { return m_tag; } set { m_tag = value; } }
		public bool CompareTag(string t) => m_tag == t;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => m_activeSelf && (m_transform.m_parent == null ? !m_asset : m_transform.m_parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			bool was = activeInHierarchy;
			m_activeSelf = value;
			if (was != activeInHierarchy) Engine.RefreshTree(this);
		}

		/// <summary>
		/// Any Component type is created here, even a second Transform. Unity refuses to add a
		/// second Transform and logs an error.
		/// </summary>
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			if (type == typeof(RectTransform))
			{
				if (m_transform is RectTransform) return m_transform;
				var rt = new RectTransform();
				rt.m_gameObject = this;
				rt.TakeOver(m_transform);
				m_components[m_components.IndexOf(m_transform)] = rt;
				m_transform = rt;
				return rt;
			}
			return AddOne(type);
		}

		internal Component AddOne(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.OnComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component GetComponent(Type type) => m_components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_destroyed);
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component[] GetComponents(Type type) => m_components.Where(c => type.IsInstanceOfType(c) && !c.m_destroyed).ToArray();
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

		IEnumerable<GameObject> Descendants(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (var child in m_transform.m_children.ToArray())
				foreach (var go in child.gameObject.Descendants(includeInactive))
					yield return go;
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
			Descendants(includeInactive).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
		public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			Descendants(includeInactive).SelectMany(go => go.GetComponents(type)).ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }

		IEnumerable<GameObject> Ancestors()
		{
			for (var t = m_transform; t != null; t = t.m_parent) yield return t.gameObject;
		}

		public Component GetComponentInParent(Type type) =>
			Ancestors().Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).FirstOrDefault(c => c != null);
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public T[] GetComponentsInParent<T>(bool includeInactive = false) =>
			Ancestors().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents<T>()).ToArray();

		// Active scene objects only; a path with '/' is followed from a root object down.
		public static GameObject Find(string name)
		{
			if (name.Contains('/'))
			{
				var parts = name.TrimStart('/').Split('/', 2);
				foreach (var go in Engine.gameObjects.ToArray())
					if (!go.m_destroyed && go.activeInHierarchy && go.m_transform.m_parent == null && go.name == parts[0])
					{
						var t = go.m_transform.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Engine.gameObjects.FirstOrDefault(go => !go.m_destroyed && go.activeInHierarchy && go.name == name);
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(new[] { this }, methodName, value, options);

		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) =>
			Engine.Send(Descendants(false).ToArray(), methodName, parameter, options);
	}
}
