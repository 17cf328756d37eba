/*
 * Raises the player's tap multiplier for a timed window. Execute plays the ground-ring animation.
 * BuffRoutine, its callback, adds the boosted multiplier to tapMultiplier, refreshes the party
 * stats display, spawns one aura per member and starts the duration timer. Update keeps the auras
 * matched to party size and ends the buff on expiry or when the owner leaves the party. Revert
 * subtracts the same amount and refreshes the display again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveTapSkill : PlayerSkill
{
	/// <summary>
	/// Amount added to tapMultiplier by the last cast; Revert subtracts exactly this value.
	/// </summary>
	public float multiplier;

	/// <summary>
	/// Assigned in BuffRoutine, not in the constructor, and then used by Revert.
	/// </summary>
	public PlayerManager playerManager;

	float boost;

	List<Transform> effectObjects;

	PartyManager partyManager;
	PartyView pv;

	public ActiveTapSkill()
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
					// Only natural expiry reaches this line. The party-leave branch returns after
					// Revert with timer null, so no cooldown runs in that case.
					timer = new CountdownTimer(cooldownTime);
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
			ClearEffects();
			
		playerManager.tapMultiplier -= multiplier;
		GameManager.Instance.viewManager.partyView.RefreshPartyStats();
		timer = null;
		effectMode = false;
		executed = false;
		
		boost = 1f;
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
		// Counts are compared, not identities: 2 auras for 3 members spawns one at index 2, and 4
		// auras for 3 members rebuilds all 3.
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

        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn("GroundRingMultiplyTap", GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "MultiplyTap";
        vfx.PlayAnim(BuffRoutine);
	}

    public void BuffRoutine()
    {
        CreateEffect(0);

        effectMultiplier += nextMultiplier;
        boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
        // Example: a skill multiplier of 2 with no empower pending adds 2; with boost 1.5 it adds
        // 3.
        multiplier = MathUtil.GetSkillMultiplier(member) * boost;

        float duration = MathUtil.GetSkillDuration(member);

        playerManager = GameManager.Instance.playerManager;
        playerManager.tapMultiplier += multiplier;
        GameManager.Instance.viewManager.partyView.RefreshPartyStats();
        timer = new CountdownTimer(duration);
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
