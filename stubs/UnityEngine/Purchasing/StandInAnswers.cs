// Helper of the billing (UnityEngine.Purchasing), sign-in (UnityEngine.Social, Facebook) and ads (IronSource) stand-ins: runs their answers one a frame, never inside the call that asked.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class StandInAnswers : MonoBehaviour
	{
		static readonly Queue<Action> pending = new Queue<Action>();
		static StandInAnswers runner;

		// The hidden runner is made again (with nothing pending) after the engine destroyed it.
		public static void Post(Action answer)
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
