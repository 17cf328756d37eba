/*
 * Multiplies the player's income of each listed resource for a timed window. BuffRoutine, called
 * back by the ground-ring animation, registers the boosted multiplier for every name in resources
 * and starts the duration timer. Revert removes the same multiplier for the same names, so neither
 * may change while the buff is active. Expiry or the owner leaving the party ends the buff, and
 * only expiry starts the cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveRewardSkill : PlayerSkill
{
	/// <summary>
	/// Resource names passed to the player manager; a name listed twice gets the multiplier added
	/// twice and removed twice.
	/// </summary>
	public List<string> resources;

	public PartyManager partyManager;
	List<Transform> effectObjects;

	GameManager gm;
	PartyView pv;
	Transform effectObj;
	/// <summary>
	/// Exact value added per resource, kept for the matching removal in Revert.
	/// </summary>
	float multiplier;

	/// <summary>
	/// Empower factor used by the last cast; Revert sets it back to 1.
	/// </summary>
	float boost;

	public ActiveRewardSkill()
	{
		effectObjects = new List<Transform>();

		gm = GameManager.Instance;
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
					// Revert nulls timer, so the cooldown is created afterwards in the same field.
					// The next frame sees effectMode false and counts it down in base.Update.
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
			effectMode = false;
			timer = null;

			foreach(string res in resources)
			{
				gm.playerManager.RemoveResourceMultiplier(res, multiplier);
			}

			ClearEffects();
			executed = false;
			boost = 1f;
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

        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn("GroundRingMultiplyReward", GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "MultiplyReward";
        vfx.PlayAnim(BuffRoutine);
	}

    public void BuffRoutine()
    {
        CreateEffect(0);

        effectMultiplier += nextMultiplier;
        boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;

        float duration = MathUtil.GetSkillDuration(member);
        // Example: a skill multiplier of 2 with boost 1.5 registers 3 for each resource.
        multiplier = MathUtil.GetSkillMultiplier(member) * boost;

        foreach (string res in resources)
        {
            gm.playerManager.AddResourceMultiplier(res, multiplier);
        }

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
