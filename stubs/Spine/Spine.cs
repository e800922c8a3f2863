// Stand-in for the Spine runtime and spine-unity (Spine, Spine.Unity): no skeleton is drawn; animations run on tracks in virtual time, each one second long.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public delegate void TrackEntryDelegate(TrackEntry trackEntry);

	public class TrackEntry
	{
		internal string name;
		internal int trackIndex;
		internal bool loop;
		internal float delay;
		internal TrackEntry next;
		internal bool completed;

		public float TimeScale { get; set; } = 1f;
		public float TrackTime { get; set; }
		public float animationEnd;

		public event TrackEntryDelegate Complete, End;
		internal void OnComplete() { if (Complete != null) Complete(this); }
		internal void OnEnd() { if (End != null) End(this); }
	}

	public class AnimationState
	{
		// With no skeleton data, every animation lasts this long.
		internal const float Duration = 1f;
		private readonly List<TrackEntry> tracks = new List<TrackEntry>();

		public event TrackEntryDelegate Complete, End;

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			var current = GetCurrent(trackIndex);
			if (current != null) Finish(current);
			var entry = NewEntry(trackIndex, animationName, loop, 0f);
			while (tracks.Count <= trackIndex) tracks.Add(null);
			tracks[trackIndex] = entry;
			return entry;
		}

		// Queued after the track's last entry; a delay of 0 or less counts from that entry's end.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var last = GetCurrent(trackIndex);
			if (last == null) return SetAnimation(trackIndex, animationName, loop);
			while (last.next != null) last = last.next;
			// Only one duration is added, so behind a looping entry already past its first loop
			// the queued entry takes over at the next Update; Spine waits for the end of the loop
			// in progress.
			if (delay <= 0f) delay += last.animationEnd;
			var entry = NewEntry(trackIndex, animationName, loop, delay);
			last.next = entry;
			return entry;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				var entry = tracks[i];
				if (entry == null) continue;
				float before = entry.TrackTime;
				entry.TrackTime += delta * entry.TimeScale;
				float end = entry.animationEnd;
				if (end > 0f && entry.TimeScale != 0f)
				{
					if (entry.loop)
					{
						if ((int)(entry.TrackTime / end) > (int)(before / end)) Completed(entry);
					}
					else if (!entry.completed && entry.TrackTime >= end)
					{
						entry.completed = true;
						Completed(entry);
					}
				}
				if (entry.next != null && entry.TrackTime >= entry.next.delay)
				{
					Finish(entry);
					tracks[i] = entry.next;
				}
			}
		}

		TrackEntry NewEntry(int trackIndex, string animationName, bool loop, float delay)
		{
			return new TrackEntry { name = animationName, trackIndex = trackIndex, loop = loop, delay = delay, animationEnd = Duration };
		}

		void Completed(TrackEntry entry)
		{
			entry.OnComplete();
			if (Complete != null) Complete(entry);
		}

		void Finish(TrackEntry entry)
		{
			entry.OnEnd();
			if (End != null) End(entry);
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonGraphic : MonoBehaviour
	{
		private readonly Spine.AnimationState state = new Spine.AnimationState();
		public Spine.AnimationState AnimationState { get { return state; } }

		void Update()
		{
			state.Update(Time.deltaTime);
		}
	}

	public class SkeletonUtility : MonoBehaviour
	{
		private readonly List<SkeletonUtilityConstraint> constraints = new List<SkeletonUtilityConstraint>();

		public void RegisterConstraint(SkeletonUtilityConstraint constraint)
		{
			constraints.Add(constraint);
		}

		public void UnregisterConstraint(SkeletonUtilityConstraint constraint)
		{
			constraints.Remove(constraint);
		}

		void Update()
		{
			foreach (var constraint in constraints.ToArray()) constraint.DoUpdate();
		}
	}

	public class SkeletonUtilityBone : MonoBehaviour { }
}
