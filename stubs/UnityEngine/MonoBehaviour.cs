// Part of the Unity engine stand-in: scripts with their life cycle, coroutines and delayed invokes.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		// Life-cycle state kept by the engine: Awake called, Start called, between OnEnable and OnDisable.
		[NonSerialized] internal bool m_awoken, m_started, m_on;
		[NonSerialized] internal Action m_update, m_lateUpdate, m_fixedUpdate;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
				return null;
			}
			var c = new Coroutine(this, routine);
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		// By name Unity stops only the coroutines started by name, and none are started so here.
		public void StopCoroutine(string methodName) { }

		public void StopCoroutine(Coroutine routine) => routine?.Stop();

		public void StopAllCoroutines()
		{
			foreach (var c in Engine.coroutines.Where(c => c.m_owner == this).ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, time = Time.time + Math.Max(0, time), repeat = repeatRate });
		}

		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// A running coroutine: a stack of enumerators (nested ones are pushed) and what it waits for.
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Fixed, Routine }

		internal readonly MonoBehaviour m_owner;
		readonly System.Collections.Generic.Stack<IEnumerator> m_stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal Wait m_wait;
		internal int m_frame;
		internal float m_until;
		internal Coroutine m_child;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_stack.Push(routine);
		}

		internal void Stop()
		{
			m_done = true;
			Engine.coroutines.Remove(this);
		}

		internal bool Ready(Wait phase)
		{
			switch (m_wait)
			{
				case Wait.Frame: return phase == Wait.Frame && m_frame < Time.frameCount;
				case Wait.Seconds: return phase == Wait.Frame && m_frame < Time.frameCount && Time.time >= m_until;
				case Wait.Routine: return phase == Wait.Frame && m_child.m_done;
				default: return phase == m_wait;
			}
		}

		// Runs until the next yield; an exception is logged and ends the coroutine, as in Unity.
		internal void Step()
		{
			while (!m_done)
			{
				if (m_owner.m_destroyed) { Stop(); return; }
				var top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e is TargetInvocationException t ? t.InnerException : e);
					Stop();
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0) Stop();
					continue;
				}
				m_frame = Time.frameCount;
				switch (top.Current)
				{
					case IEnumerator nested: m_stack.Push(nested); continue;
					case Coroutine child:
						if (child.m_done) continue;
						m_wait = Wait.Routine;
						m_child = child;
						return;
					case WaitForSeconds w: m_wait = Wait.Seconds; m_until = Time.time + w.m_seconds; return;
					case WaitForEndOfFrame _: m_wait = Wait.EndOfFrame; return;
					case WaitForFixedUpdate _: m_wait = Wait.Fixed; return;
					default: m_wait = Wait.Frame; return;
				}
			}
		}
	}
}
