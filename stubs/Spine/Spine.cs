// Stands in for spine-csharp and spine-unity: skeleton data, animation tracks and their timing; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The skeleton's animations come from the serialized field "animations", items "name:seconds" (seconds default to 1).
public class SkeletonRenderer : MonoBehaviour
{
	public string[] animations;
	Spine.Skeleton data;

	public Spine.Skeleton skeleton
	{
		get
		{
			return data ?? (data = new Spine.Skeleton(new Spine.SkeletonData((animations ?? new string[0]).Select(s => s.Split(':'))
				.Select(p => new Spine.Animation(p[0].Trim(), p.Length > 1 ? float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture) : 1f)))));
		}
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	Spine.AnimationState tracks;

	public Spine.AnimationState state
	{
		get { return tracks ?? (tracks = new Spine.AnimationState(skeleton.Data)); }
	}

	void Update()
	{
		state.Update(Time.deltaTime);
	}
}

namespace Spine.Unity { }

namespace Spine
{
	public class Animation
	{
		public string Name { get; private set; }
		public float Duration { get; private set; }

		public Animation(string name, float duration) { Name = name; Duration = duration; }
	}

	public class SkeletonData
	{
		readonly List<Animation> animations;

		public SkeletonData(IEnumerable<Animation> animations) { this.animations = animations.ToList(); }

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) throw new ArgumentNullException("animationName");
			return animations.Find(a => a.Name == animationName);
		}
	}

	public class Skeleton
	{
		public SkeletonData Data { get; private set; }
		public float R = 1, G = 1, B = 1, A = 1;

		public Skeleton(SkeletonData data) { Data = data; }

		public void SetColor(Color color) { R = color.r; G = color.g; B = color.b; A = color.a; }
	}

	public class TrackEntry
	{
		public Animation Animation { get; internal set; }
		public bool Loop;
		public float Delay, Time;
		internal TrackEntry Next;
	}

	public class AnimationState
	{
		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		// Complete: an animation reached its end (each loop); End: an entry stopped being current.
		public event Action<TrackEntry> Complete, End;

		public AnimationState(SkeletonData data) { this.data = data; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = NewEntry(animationName, loop, 0);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		// Queued after the last entry of the track; a delay <= 0 counts from that entry's end.
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = NewEntry(animationName, loop, delay), last = GetCurrent(trackIndex);
			if (last == null) { SetCurrent(trackIndex, entry); return entry; }
			while (last.Next != null) last = last.Next;
			last.Next = entry;
			// Only the whole Duration is added here, while Spine also takes the mix time between
			// the two animations off this delay.
			if (delay <= 0) entry.Delay += last.Animation.Duration;
			return entry;
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; ++i)
			{
				TrackEntry e = tracks[i];
				if (e == null) continue;
				float last = e.Time, d = e.Animation.Duration;
				e.Time += delta;
				if (d > 0 && (e.Loop ? (int)(e.Time / d) > (int)(last / d) : last < d && e.Time >= d) && Complete != null) Complete(e);
				TrackEntry next = e.Next;
				if (next != null && e.Time >= next.Delay && tracks[i] == e)
				{
					next.Time = e.Time - next.Delay;
					// The next entry takes over at once with no mixing, where Spine cross-fades by
					// the mix durations set on its state data.
					SetCurrent(i, next);
				}
			}
		}

		TrackEntry NewEntry(string animationName, bool loop, float delay)
		{
			Animation animation = data.FindAnimation(animationName);
			if (animation == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
			return new TrackEntry { Animation = animation, Loop = loop, Delay = delay };
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index) tracks.Add(null);
			TrackEntry old = tracks[index];
			tracks[index] = entry;
			if (old != null && End != null) End(old);
		}
	}
}
