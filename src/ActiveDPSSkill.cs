/*
 * Runs a timed buff that raises the party's shared DPS multiplier. Execute only plays the
 * ground-ring animation. BuffRoutine, its callback, adds the boosted multiplier, spawns one aura
 * per party member and starts the duration timer. Update keeps the auras matched to party size.
 * When the duration ends or the owner leaves the party, Revert subtracts the same amount, and only
 * natural expiry then starts the cooldown.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveDPSSkill : PlayerSkill
{
	/// <summary>
	/// Last amount added to dpsMultiplier. Revert subtracts exactly this value, so it must not
	/// change while the buff is active.
	/// </summary>
	public float multiplier;

	public PartyManager partyManager;

	/// <summary>
	/// Holds one spawned aura per party member, in member order; CheckEffect relies on its count
	/// matching members.Count.
	/// </summary>
	List<Transform> effectObjects;

	PartyView pv;


	public ActiveDPSSkill()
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
					// Revert has just nulled timer, so this reuses the field as the cooldown. With
					// effectMode now false, later frames count it down in base.Update.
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
			partyManager.dpsMultiplier -= multiplier;
			GameManager.Instance.playerManager.UpdateMissionDps();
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

	public void CheckEffect()
	{
		// Compares counts only. With 3 auras and 4 members it spawns one for index 3; with 5 auras
		// and 4 members it despawns all and respawns 4.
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
        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn("GroundRingMultiplyDamage", GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "MultiplyDamage";
        vfx.PlayAnim(BuffRoutine);
	}

    public void BuffRoutine()
    {
        CreateEffect(0);

        float duration = MathUtil.GetSkillDuration(member);

        effectMultiplier += nextMultiplier;
        float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
        multiplier = MathUtil.GetSkillMultiplier(member) * boost;

        partyManager = GameManager.Instance.partyManager;
        partyManager.dpsMultiplier += multiplier;
        GameManager.Instance.playerManager.UpdateMissionDps();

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
