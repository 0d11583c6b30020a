// Stand-in for UnityEngine.Events: the UnityAction delegates and UnityEvent, which keeps its listeners and invokes them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	/// <summary>Base of the events: the list of runtime listeners.</summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized]
		internal List<Delegate> listeners = new List<Delegate>();
	}

	/// <summary>An event without arguments.</summary>
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		/// <summary>Removes the first registration of call (equal delegates match, as in Unity).</summary>
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }

		/// <summary>Calls every listener in the order they were added.</summary>
		public void Invoke()
		{
			foreach (Delegate d in listeners.ToArray())
				((UnityAction)d)();
		}
	}

	/// <summary>An event with one argument.</summary>
	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

		/// <summary>Calls every listener with arg0.</summary>
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in listeners.ToArray())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
