/*
 * Drives a pooled Spine animation. On spawn a non-looping skeleton plays animationName once, and a
 * CountdownTimer for that animation's length is started; when it ends, Update calls
 * completeDelegate once and despawns the object to poolName. Spine events named Sound, Effect and
 * Punch play a sound, spawn an effect from the "Effects" pool, or call punchDelegate.
 */
using UnityEngine;
using PathologicalGames;
using Spine;

public class SpineAnimHandler : MonoBehaviour
{
	public string poolName;
	public string animationName;
	public VoidDelegate punchDelegate;
	public VoidDelegate completeDelegate;
	
	private SkeletonAnimation spineAnim;
	private CountdownTimer timer;
	
	private bool hasEvent;
	
	private void OnSpawned()
	{
		spineAnim = GetComponent<SkeletonAnimation>();
		
		if(!spineAnim.loop)
		{
			float animDur = spineAnim.Skeleton.Data.FindAnimation(animationName).Duration;
			spineAnim.state.SetAnimation(0, animationName, false);
			
			// The timer runs on scaled time, so it slows with Time.timeScale. Looping animations
			// get no timer and are never despawned here.
			timer = new CountdownTimer(animDur);
		}
		
		// hasEvent outlives pool reuse, so the handler is attached once per instance; without it
		// each respawn would add another handler and repeat every event.
		if(!hasEvent)
		{
			spineAnim.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e)
			{
				if(e.Data.name == "Sound")
				{
					SFXManager.Instance.Play(e.String.Trim(), 1f);
				}
				else if(e.Data.name == "Effect")
				{
					if(!string.IsNullOrEmpty(e.String) && PoolManager.Pools["Effects"].prefabs.ContainsKey(e.String.Trim()))
					{
						PoolManager.Pools["Effects"].Spawn(e.String.Trim(), transform.position, Quaternion.identity);
					}
				}
				else if(e.Data.name == "Punch")
				{
					if(punchDelegate != null)
						punchDelegate();
				}
			};
			
			hasEvent = true;
		}
	}
	
	private void Update()
	{
		if(timer != null)
		{
			timer.Update();
			if(timer.HasElapsed())
			{
				if(completeDelegate != null)
				{
					completeDelegate();
					completeDelegate = null;
				}
				
				timer = null;
				
				Singleton<GameManager>.Instance.Despawn(poolName, transform);
			}
		}
	}
}
