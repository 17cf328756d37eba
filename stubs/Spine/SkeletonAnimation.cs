// Stand-in for the Spine runtime's Unity components (SkeletonDataAsset, SkeletonRenderer, SkeletonAnimation,
// BoundingBoxFollower, SkeletonExtensions; outside library, not served by any registry): plain stand-in.
// Animation states of active SkeletonAnimations advance once a frame through the engine stand-in's frame hook.
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SkeletonDataAsset : UnityEngine.Object
{
	SkeletonData data;

	internal SkeletonDataAsset() { }

	internal static SkeletonDataAsset Placeholder(string name)
	{
		return new SkeletonDataAsset { name = name };
	}

	public SkeletonData GetSkeletonData(bool quiet)
	{
		return data ?? (data = new SkeletonData());
	}
}

public class SkeletonRenderer : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	internal Skeleton built;

	public Skeleton Skeleton { get { Init(); return built; } }

	public Skeleton skeleton { get { return Skeleton; } }

	/// <summary>Builds the skeleton at first use (a clone builds its own).</summary>
	internal void Init()
	{
		if(built == null)
			Reset();
	}

	void Awake()
	{
		Init();
	}

	/// <summary>Rebuilds the skeleton from skeletonDataAsset (a placeholder when none) and initialSkinName.</summary>
	public virtual void Reset()
	{
		var asset = skeletonDataAsset == null ? SkeletonDataAsset.Placeholder(name) : skeletonDataAsset;
		built = new Skeleton(asset.GetSkeletonData(true), initialSkinName);
	}
}

public class SkeletonAnimation : SkeletonRenderer
{
	public bool loop;
	public float timeScale = 1;
	string animationName;
	Spine.AnimationState animState;

	public Spine.AnimationState state { get { Init(); return animState; } }

	/// <summary>Track 0's animation; setting it plays that animation with `loop`.</summary>
	public string AnimationName
	{
		get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.name; }
		set
		{
			var s = state;
			if(value == animationName)
				return;
			animationName = value;
			if(string.IsNullOrEmpty(value))
				s.ClearTrack(0);
			else
				s.SetAnimation(0, value, loop);
		}
	}

	/// <summary>Also starts a new animation state (handlers on the old one are left behind).</summary>
	public override void Reset()
	{
		base.Reset();
		animState = new Spine.AnimationState(built.Data);
		if(!string.IsNullOrEmpty(animationName))
			animState.SetAnimation(0, animationName, loop);
		Spine.Unity.Player.playing.Add(this);
	}
}

public class BoundingBoxFollower : MonoBehaviour
{
	public string slotName;

	/// <summary>The object's own 2D collider, whose bounds sit around its position.</summary>
	public PolygonCollider2D CurrentCollider
	{
		get
		{
			var c = gameObject.GetComponent<PolygonCollider2D>();
			return c == null ? gameObject.AddComponent<PolygonCollider2D>() : c;
		}
	}
}

public static class SkeletonExtensions
{
	public static void SetColor(this Skeleton skeleton, Color color)
	{
		skeleton.color = color;
	}
}

namespace Spine.Unity
{
	/// <summary>Advances the animation states of active SkeletonAnimations each frame.</summary>
	internal static class Player
	{
		internal static readonly HashSet<SkeletonAnimation> playing = new HashSet<SkeletonAnimation>();

		static Player()
		{
			StandIn.Host.OnFrame += (scaled, unscaled) =>
			{
				playing.RemoveWhere(a => a == null);
				foreach(var a in new List<SkeletonAnimation>(playing))
					if(a != null && a.gameObject.activeInHierarchy)
					{
						// As in Unity, an exception in a handler is logged and play goes on.
						try { a.state.Update(scaled * a.timeScale); }
						catch(System.Exception e) { Debug.LogError(e); }
					}
			};
		}
	}
}
