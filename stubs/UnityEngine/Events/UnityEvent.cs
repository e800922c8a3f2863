// Stand-in for Unity's event types (UnityEngine.Events: UnityAction, UnityEvent).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	// Listeners added from code are runtime state, not serialized: a copy of a component starts with none.
	[Serializable]
	public class UnityEvent
	{
		[NonSerialized] List<UnityAction> calls;

		public void AddListener(UnityAction call) { (calls ??= new List<UnityAction>()).Add(call); }
		public void RemoveAllListeners() { calls?.Clear(); }

		// Runs the listeners as they were when Invoke began, so a listener may add or remove listeners.
		public void Invoke()
		{
			if (calls == null) return;
			foreach (UnityAction call in calls.ToArray()) call();
		}
	}
}
