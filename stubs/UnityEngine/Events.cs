// Part of the Unity engine stand-in: UnityEvent (runtime listeners, invoked in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		/// <summary>
		/// Unlike Unity, listeners added here cannot be taken off again: there is no RemoveListener
		/// or RemoveAllListeners.
		/// </summary>
		[NonSerialized] internal readonly List<Delegate> m_calls = new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void Invoke()
		{
			foreach (var d in m_calls.ToArray()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
		public void Invoke(T0 arg0)
		{
			foreach (var d in m_calls.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
