/*
 * Counts down a duration against either scaled Time.time or the GameManager's
 * realtimeSinceStartup. timeLeft changes only inside Update, AddTime and Reset, so HasElapsed is
 * current only after Update has run that frame. Scaled-time timers also register in
 * GameManager.timers when a GameManager exists.
 */
using UnityEngine;

public class CountdownTimer
{
	float duration;
	float timeLeft;
	float nextActionTime;
	bool paused;
	bool ignoreTimeScale;
	
	public CountdownTimer(float duration, bool ignoreTimeScale=false)
	{
		this.duration = duration;
		paused = false;
		this.ignoreTimeScale = ignoreTimeScale;
		
		GameManager gm = GameObject.FindObjectOfType<GameManager>();
		if(!ignoreTimeScale && gm != null)
			gm.timers.Add(this);
		
		Reset();
	}
	
	
	public void Update()
	{
		if( paused || HasElapsed() )
			return;
		
		if(ignoreTimeScale)
			timeLeft = nextActionTime - Singleton<GameManager>.Instance.realtimeSinceStartup;
		else
			timeLeft = nextActionTime - Time.time;
	}
	
	
	public void AddTime(float seconds)
	{
		// Brings the end time forward by seconds, capped at timeLeft: with 3 s left and seconds 5,
		// the end moves 3 s earlier and timeLeft becomes about 0.
		float finaltime = seconds <= timeLeft ? seconds : timeLeft;
		nextActionTime -= finaltime;
		
		if(ignoreTimeScale)
			timeLeft = nextActionTime - Singleton<GameManager>.Instance.realtimeSinceStartup;
		else
			timeLeft = nextActionTime - Time.time;
	}
	
	
	public void Reset()
	{
		timeLeft = duration;
		
		if(ignoreTimeScale)
			nextActionTime = Singleton<GameManager>.Instance.realtimeSinceStartup + timeLeft;
		else
			nextActionTime = Time.time + timeLeft;
	}
	
	
	public void Reset(float newDuration)
	{
		duration = newDuration;
		Reset();
	}
	
	
	public float TimeElapsed()
	{
		return duration - timeLeft;
	}
	
	
	public float GetRemainingTime()
	{
		return timeLeft;
	}
	
	
	public float GetDuration()
	{
		return duration;
	}
	
	
	public bool HasElapsed()
	{
		return timeLeft <= 0.0f;
	}
	
	
	public void Pause()
	{
		paused = true;
	}
	
	
	/// <summary>
	/// Rebuilds the end time from the stored timeLeft, so time spent paused is not counted.
	/// </summary>
	public void Resume()
	{
		if(ignoreTimeScale)
			nextActionTime = Singleton<GameManager>.Instance.realtimeSinceStartup + timeLeft;
		else
			nextActionTime = Time.time + timeLeft;
		paused = false;
	}
	
	
	/// <summary>
	/// Fraction elapsed: duration 10 with 4 s left gives 0.6.
	/// </summary>
	public float GetPercentage()
	{
		return TimeElapsed() / duration;
	}
}
