// Stand-in for the Spine runtime's skeleton data and animation state (outside library, not served by any
// registry): plain stand-in. Every skin and animation name is found; an animation lasts 1 s and holds one
// EventTimeline with a `Punch` event at 0.5 s, except the resting loops idle and walk, which hit nothing.
// AnimationState plays tracks and fires Event and Complete.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class EventData
	{
		public string name;
		public string Name { get { return name; } }
		internal EventData(string name) { this.name = name; }
	}

	public class Event
	{
		public EventData Data { get; }
		public int Int { get; }
		public string String { get; }
		internal Event(EventData data) { Data = data; }
	}

	public interface Timeline { }

	public class EventTimeline : Timeline
	{
		public float[] Frames { get; }
		public Event[] Events { get; }
		internal EventTimeline(float[] frames, Event[] events) { Frames = frames; Events = events; }
	}

	public class Animation
	{
		public string name;
		public List<Timeline> timelines;
		public float Duration { get; }

		internal Animation(string name)
		{
			this.name = name;
			Duration = 1;
			timelines = name == "idle" || name == "walk" ? new List<Timeline>() : new List<Timeline> { new EventTimeline(new[] { 0.5f }, new[] { new Event(new EventData("Punch")) }) };
		}
	}

	public class Skin
	{
		internal string name;
		internal Skin(string name) { this.name = name; }
	}

	public class SkeletonData
	{
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

		internal SkeletonData() { }

		public Skin FindSkin(string skinName) { return new Skin(skinName); }

		public Animation FindAnimation(string animationName)
		{
			if(!animations.TryGetValue(animationName, out var a))
				animations[animationName] = a = new Animation(animationName);
			return a;
		}
	}

	public class Skeleton
	{
		internal Skin skin;
		internal Color color = Color.white;
		public SkeletonData Data { get; }

		internal Skeleton(SkeletonData data, string skinName)
		{
			Data = data;
			skin = data.FindSkin(skinName);
		}
	}

	public class TrackEntry
	{
		public float timeScale = 1;
		public Animation Animation { get; }
		internal bool loop;
		internal float delay, time;
		internal TrackEntry next;

		internal TrackEntry(Animation animation, bool loop)
		{
			Animation = animation;
			this.loop = loop;
		}
	}

	public class AnimationState
	{
		public delegate void EventDelegate(AnimationState state, int trackIndex, Spine.Event e);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event EventDelegate Event;
		public event CompleteDelegate Complete;
		public float TimeScale { get; set; } = 1;

		readonly SkeletonData data;
		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		internal AnimationState(SkeletonData data) { this.data = data; }

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Plays now, dropping the track's current and queued animations.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			while(tracks.Count <= trackIndex)
				tracks.Add(null);
			return tracks[trackIndex] = new TrackEntry(data.FindAnimation(animationName), loop);
		}

		/// <summary>
		/// Queues after the track's last animation: a positive delay counts from that animation's start, a
		/// delay &lt;= 0 from its end. On an empty track the animation starts after the delay.
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			var last = GetCurrent(trackIndex);
			if(last == null)
			{
				var first = SetAnimation(trackIndex, animationName, loop);
				first.time = -System.Math.Max(delay, 0);
				return first;
			}
			while(last.next != null)
				last = last.next;
			last.next = new TrackEntry(data.FindAnimation(animationName), loop);
			last.next.delay = delay > 0 ? delay : last.Animation.Duration + delay;
			return last.next;
		}

		public void ClearTrack(int trackIndex)
		{
			if(trackIndex < tracks.Count)
				tracks[trackIndex] = null;
		}

		internal void Update(float delta)
		{
			for(int i = 0; i < tracks.Count; i++)
			{
				var e = tracks[i];
				if(e == null)
					continue;
				float last = e.time;
				e.time += delta * TimeScale * e.timeScale;
				Fire(i, e, last);
				while(tracks[i] == e && e.next != null && e.time >= e.next.delay)
				{
					tracks[i] = e.next;
					e.next.time = e.time - e.next.delay;
					e = e.next;
					Fire(i, e, 0);
				}
			}
		}

		/// <summary>Raises the events and completions between last (excluded) and the entry's time.</summary>
		void Fire(int i, TrackEntry e, float last)
		{
			float d = e.Animation.Duration, t = e.time;
			int k = last > 0 ? (int)(last / d) : 0, end = e.loop ? (int)(t / d) : 0;
			for(; k <= end; k++)
			{
				if(k > 0 && last < k * d && Complete != null)
					Complete(this, i, k);
				foreach(var timeline in e.Animation.timelines)
				{
					var events = timeline as EventTimeline;
					for(int j = 0; events != null && j < events.Frames.Length; j++)
					{
						float at = k * d + events.Frames[j];
						if(tracks[i] == e && last < at && at <= t && Event != null)
							Event(this, i, events.Events[j]);
					}
				}
				if(tracks[i] != e)
					return;
			}
			if(!e.loop && last < d && t >= d && Complete != null)
				Complete(this, i, 1);
		}
	}
}
