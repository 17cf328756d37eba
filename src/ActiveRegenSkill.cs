/*
 * Heals the party gradually over a scaled duration instead of all at once. RegenRoutine, called
 * back by the ground-ring animation, fixes the total hp to restore and starts the duration timer.
 * Each frame, Update heals the slice of that total matching the time passed since the previous
 * frame, and Regen keeps one aura per member. Expiry or leaving the party calls Revert, and only
 * expiry starts the cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveRegenSkill : PlayerSkill
{
	private const float MIN_TOTAL_DURATION = 30f;
	private const float MAX_TOTAL_DURATION = 60f;
	
	public float baseValue;
	/// <summary>
	/// Multiplies the member's skill duration; a scale of 1.5 on a 10-second duration gives 15
	/// seconds.
	/// </summary>
	public float durationScale;
	
	List<Transform> effectObjects;
	
	PartyView pv;
	/// <summary>
	/// Timer time already paid out as healing; RegenRoutine resets it to 0 for each cast.
	/// </summary>
	float timeElapsed;
	/// <summary>
	/// Total heal for the whole duration, already including the empower boost.
	/// </summary>
	float hp;
	
	PartyManager partyManager;

	public ActiveRegenSkill()
	{
		effectObjects = new List<Transform>();
		
		timeElapsed = 0f;
		
		pv = GameManager.Instance.viewManager.partyView;
		partyManager = GameManager.Instance.partyManager;
	}
	
	public override void Update ()
	{	
		if(effectMode)
		{
			
			if(timer != null)
			{
				timer.Update();
				if(member.placement == HeroPlacement.PARTY)
				{
					// Example: duration 10, hp 100, previous mark 2.0 and now 2.5 give 0.05, so
					// each member heals 5. The slices add up to hp over the full duration.
					float pctElapsed = (timer.TimeElapsed() - timeElapsed) / timer.GetDuration();
					Regen(pctElapsed * hp);
					timeElapsed = timer.TimeElapsed();
				}
				else
				{
					effectMode = false;
					ClearEffects();
					Revert();
					return;
				}
				
				// This check comes after healing, so the last frame's slice is paid before Revert.
				if(timer.HasElapsed())
				{
					Revert();
					timer = new CountdownTimer(cooldownTime);
					ClearEffects();
				}
			}
		}
		else
		{
			base.Update();
		}
	}
	
	public override void Revert ()
	{
		if(executed)
		{
			effectMode = false;
			timer = null;
			executed = false;
			
			ClearEffects();
		}
	}

	public override void AddCharEffect()
	{
	}

	public void CreateEffect(int start)
	{
		for(int i = start; i < partyManager.members.Count; i++)
		{
			PartyMember pm = partyManager.members[i];
			Vector3 pos = pv.members[pm.viewReference].transform.position;

			Transform effectObj = GameManager.Instance.Spawn("Effects", effectName, pos, Quaternion.identity);
			effectObj.parent = pv.members[pm.viewReference].transform;
			effectObjects.Add(effectObj);
		}
	}

	/// <summary>
	/// Heals every member by the same amount, then spawns or rebuilds auras when the member count
	/// and aura count differ.
	/// </summary>
	public void Regen(float val)
	{
		foreach(PartyMember pm in partyManager.members)
		{
			pm.Heal(val, false);
		}

		if(effectObjects.Count < partyManager.members.Count)
		{
			CreateEffect(effectObjects.Count);
		}
		else if(effectObjects.Count > partyManager.members.Count)
		{
			ClearEffects();
			CreateEffect(0);
		}
	}
	
	public override void Execute ()
	{
		executed = true;

        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn("GroundRingHeal", GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "Heal";
		vfx.PlayAnim(RegenRoutine);
	}

    public void RegenRoutine()
    {
        CreateEffect(0);

        effectMultiplier += nextMultiplier;
        float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;

        float duration = MathUtil.GetSkillDuration(member) * durationScale;
        timer = new CountdownTimer(duration);
        hp = MathUtil.GetRegenSkillVal(member, baseValue) * boost;

        timeElapsed = 0f;
        effectMode = true;
        executed = true;

        effectMultiplier -= nextMultiplier;
        nextMultiplier = 0f;
    }

    public void ClearEffects()
	{
		for(int i = 0; i < effectObjects.Count; i++)
		{
			PathologicalGames.PoolManager.Pools ["Effects"].Despawn(effectObjects[i]);
		}
		
		effectObjects.Clear();
	}
}
