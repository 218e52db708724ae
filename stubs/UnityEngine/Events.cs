// Part of the Unity engine stand-in: UnityEvent (runtime listeners, invoked in the order added).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		[NonSerialized] internal readonly List<Delegate> m_calls = new List<Delegate>();

		public void RemoveAllListeners() => m_calls.Clear();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void RemoveListener(UnityAction call) => m_calls.Remove(call);
		public void Invoke()
		{
			foreach (var d in m_calls.ToArray()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => m_calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => m_calls.Remove(call);
		public void Invoke(T0 arg0)
		{
			foreach (var d in m_calls.ToArray()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
