/*
 * Shared state and cooldown handling for active skills. nextMultiplier is static, so one pending
 * empower is visible to every skill instance until some skill consumes it.
 */
using UnityEngine;

public abstract class PlayerSkill
{
    public delegate void VoidDelegate();

    public static float nextMultiplier;

    public float cooldownTime;
	public CountdownTimer timer;
	public string name;
	public string description;
	public string spriteName;
	public string effectName;
	public bool executed;
	public bool effectMode;

	public PartyMember member;

	public float effectMultiplier;

	
	/// <summary>
	/// Counts the timer down and, once it has elapsed, drops it and clears executed; a null timer
	/// means no countdown is running.
	/// </summary>
	public virtual void Update()
	{
		if(timer != null)
		{
			timer.Update();
			
			if(timer.HasElapsed())
			{
				timer = null;
				executed = false;
			}
		}
	}
	
	public virtual void Revert()
	{
	}

	public virtual void AddCharEffect()
	{
	}
	
	public abstract void Execute();
}
