// Part of the Unity engine stand-in: the engine's state and its frame loop (life cycle, physics steps, coroutines, invokes,
// rendering callbacks, destruction).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time, repeat;
		}

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
		// While a scene is built or a copy is made, life-cycle calls wait; the objects made meanwhile are listed here.
		internal static int suspended;
		internal static List<GameObject> createdDuringLoad;
		static float s_fixedTime;

		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		// A method of the script's own classes (any access), with the given parameter count.
		internal static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = (type, name, parameters);
			if (s_methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
				if (found != null) break;
			}
			return s_methods[key] = found;
		}

		static Action Bind(MonoBehaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name, 0);
			return m == null ? null : () => Call(b, m, null);
		}

		internal static object Call(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try
			{
				var r = m.Invoke(b, args);
				if (r is IEnumerator e && m.ReturnType == typeof(IEnumerator) && b.gameObject.activeInHierarchy) b.StartCoroutine(e);
				return r;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			catch (ArgumentException e)
			{
				Debug.LogError($"{b.GetType().Name}.{m.Name} couldn't be called: {e.Message}");
				return null;
			}
		}

		static void Call(MonoBehaviour b, string name)
		{
			var m = FindMethod(b.GetType(), name, 0);
			if (m != null) Call(b, m, null);
		}

		internal static void OnComponentAdded(Component c)
		{
			if (c is MonoBehaviour b)
			{
				behaviours.Add(b);
				b.m_update = Bind(b, "Update");
				b.m_lateUpdate = Bind(b, "LateUpdate");
				b.m_fixedUpdate = Bind(b, "FixedUpdate");
				Refresh(b);
			}
		}

		// Brings a script in line with its object: Awake once active, OnEnable/OnDisable as it turns on and off.
		internal static void Refresh(MonoBehaviour b)
		{
			if (suspended > 0 || b.m_destroyed) return;
			bool active = b.gameObject.activeInHierarchy;
			if (active && !b.m_awoken)
			{
				b.m_awoken = true;
				Call(b, "Awake");
			}
			bool on = active && b.enabled && !b.m_destroyed;
			if (on && !b.m_on)
			{
				b.m_on = true;
				Call(b, "OnEnable");
			}
			else if (!on && b.m_on)
			{
				b.m_on = false;
				Call(b, "OnDisable");
			}
			if (!active) b.StopAllCoroutines();
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray())
				if (c is MonoBehaviour b) Refresh(b);
			foreach (var t in go.transform.m_children.ToArray()) RefreshTree(t.gameObject);
		}

		internal static void RefreshAll(IEnumerable<MonoBehaviour> list)
		{
			foreach (var b in list.ToArray()) Refresh(b);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			switch (obj)
			{
				case GameObject go:
					DestroyTree(go);
					go.transform.m_parent?.m_children.Remove(go.transform);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted; destroy the game object instead.");
					break;
				case Component c:
					Retire(c);
					c.gameObject.m_components.Remove(c);
					break;
				default:
					obj.m_destroyed = true;
					break;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (var c in go.m_components.ToArray()) Retire(c);
			foreach (var t in go.transform.m_children.ToArray()) DestroyTree(t.gameObject);
			go.m_destroyed = true;
			gameObjects.Remove(go);
		}

		static void Retire(Component c)
		{
			if (c is MonoBehaviour b)
			{
				if (b.m_on)
				{
					b.m_on = false;
					Call(b, "OnDisable");
				}
				b.StopAllCoroutines();
				b.CancelInvoke();
				if (b.m_awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.m_destroyed = true;
		}

		// One frame of the player loop.
		internal static void Frame(float delta)
		{
			SceneManagement.SceneManager.LoadPending();
			Time.Advance(delta);
			while (s_fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				s_fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (var b in behaviours.ToArray())
					if (b.m_on && b.m_started) b.m_fixedUpdate?.Invoke();
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixedStep = false;
				Resume(Coroutine.Wait.Fixed);
			}
			foreach (var b in behaviours.ToArray())
				if (b.m_on && !b.m_started)
				{
					b.m_started = true;
					Call(b, "Start");
				}
			foreach (var b in behaviours.ToArray())
				if (b.m_on && b.m_started) b.m_update?.Invoke();
			RunInvokes();
			Resume(Coroutine.Wait.Frame);
			foreach (var b in behaviours.ToArray())
				if (b.m_on && b.m_started) b.m_lateUpdate?.Invoke();
			Camera.WillRenderObjects();
			Resume(Coroutine.Wait.EndOfFrame);
			// Queued destroys are carried out here, after the camera callbacks and the
			// end-of-frame coroutines, so those still see objects whose delay has run out. Unity
			// carries out a delayed Destroy before rendering.
			foreach (var d in destroyQueue.ToArray())
				if (d.time <= Time.time)
				{
					destroyQueue.Remove(d);
					DestroyNow(d.obj);
				}
			SceneManagement.SceneManager.LoadPending();
		}

		static void Resume(Coroutine.Wait phase)
		{
			foreach (var c in coroutines.ToArray())
				if (!c.m_done && c.Ready(phase)) c.Step();
		}

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.time > Time.time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.time += i.repeat;
				else invokes.Remove(i);
				var m = FindMethod(i.owner.GetType(), i.method, 0);
				if (i.owner.m_destroyed) invokes.Remove(i);
				else if (m == null) Debug.LogError($"Trying to Invoke method: {i.owner.GetType().Name}.{i.method} couldn't be called.");
				else Call(i.owner, m, null);
			}
		}

		internal static void Send(GameObject[] targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (var go in targets.Where(go => go.activeInHierarchy))
				foreach (var c in go.m_components.ToArray())
				{
					if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
					var m = value != null ? FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0) : FindMethod(b.GetType(), name, 0) ?? FindMethod(b.GetType(), name, 1);
					if (m == null) continue;
					received = true;
					Call(b, m, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError($"SendMessage {name} has no receiver!");
		}

		internal static void Reset()
		{
			suspended = 0;
			createdDuringLoad = null;
			foreach (var go in gameObjects.ToArray())
				if (go.transform.m_parent == null) DestroyNow(go);
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			s_fixedTime = 0;
			Physics.Reset();
		}
	}
}
