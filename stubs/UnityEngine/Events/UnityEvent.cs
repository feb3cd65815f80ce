// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvent with runtime
// listeners (AddListener/RemoveListener/RemoveAllListeners/Invoke). Listeners are not serialized, so
// Instantiate gives the clone an event without them, as Unity does for runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] private List<Delegate> m_Listeners = new List<Delegate>();

		protected List<Delegate> Listeners => m_Listeners ?? (m_Listeners = new List<Delegate>());

		protected void Add(Delegate d)
		{
			if (d != null) Listeners.Add(d);
		}

		protected void Remove(Delegate d)
		{
			int i = Listeners.LastIndexOf(d);
			if (i >= 0) Listeners.RemoveAt(i);
		}

		public void RemoveAllListeners() => Listeners.Clear();

		// Invokes a snapshot, so listeners added or removed during the call take effect next time.
		protected Delegate[] Snapshot() => Listeners.ToArray();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) => Add(call);
		public void RemoveListener(UnityAction call) => Remove(call);

		public void Invoke()
		{
			foreach (Delegate d in Snapshot()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Add(call);
		public void RemoveListener(UnityAction<T0> call) => Remove(call);

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Snapshot()) ((UnityAction<T0>)d)(arg0);
		}
	}
}
