// Helper of the billing (UnityEngine.Purchasing) and sign-in (UnityEngine.Social) stand-ins: runs their answers one a frame, never inside the call that asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal class StandInAnswers : MonoBehaviour
	{
		static readonly Queue<Action> pending = new Queue<Action>();
		static StandInAnswers runner;

		// The hidden runner is made again (with nothing pending) after the engine destroyed it.
		internal static void Post(Action answer)
		{
			if (runner == null)
			{
				pending.Clear();
				var go = new GameObject("~StandInAnswers");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<StandInAnswers>();
			}
			pending.Enqueue(answer);
		}

		void Update()
		{
			if (runner == this && pending.Count > 0) pending.Dequeue()();
		}
	}
}
