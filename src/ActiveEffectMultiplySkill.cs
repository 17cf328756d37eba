/*
 * Empowers whichever skill fires next. BuffRoutine adds this member's effect multiplier to the
 * static nextMultiplier, which the other PlayerSkill subclasses fold into their boost and then
 * zero. While the duration runs, Update keeps one aura per party member. Expiry or leaving the
 * party calls Revert to withdraw what is still pending of this skill's contribution, and only
 * expiry then starts the cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveEffectMultiplySkill : PlayerSkill
{
	/// <summary>
	/// This skill's own contribution to nextMultiplier, remembered so Revert can take back no more
	/// than it added.
	/// </summary>
	public float multiplier;
	
	List<Transform> effectObjects;
	
	PartyView pv;
	PartyManager partyManager;


	public ActiveEffectMultiplySkill()
	{
		effectObjects = new List<Transform>();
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
				CheckEffect();
				if(member.placement != HeroPlacement.PARTY)
				{
					effectMode = false;
					ClearEffects();
					Revert();
					return;
				}
				
				if(timer.HasElapsed())
				{
					Revert();
					timer = new CountdownTimer(cooldownTime);
				}
			}
		}
		else
		{
			base.Update();
		}
	}

	/// <summary>
	/// Only subtracts its own contribution, and no more than is still pending, so an empower
	/// another skill already consumed leaves nextMultiplier at zero.
	/// </summary>
	public override void Revert ()
	{
		if(executed)
		{
			effectMode = false;
			// Example: nextMultiplier 3 and multiplier 2 leave 1. nextMultiplier 2 and multiplier
			// 2 leave 0, since the test is strictly greater.
			nextMultiplier = (nextMultiplier > multiplier) ? nextMultiplier - multiplier : 0f;
			timer = null;
			executed = false;
			
			ClearEffects();
		}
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

	public void CheckEffect()
	{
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

        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn("GroundRingEmpower", GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "Empower";
        vfx.PlayAnim(BuffRoutine);
	}

    public void BuffRoutine()
    {
        multiplier = MathUtil.GetEffectMultiplier(member);
        // Adds rather than assigns, so empowers from several members stack until one skill
        // consumes them.
        nextMultiplier += multiplier;	
        float duration = MathUtil.GetSkillDuration(member);
        // The duration timer is independent of consumption and keeps running after another skill
        // has zeroed nextMultiplier.
        timer = new CountdownTimer(duration);
        
        effectMode = true;
        executed = true;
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
