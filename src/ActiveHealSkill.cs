/*
 * Heals every party member once by a value computed from baseValue and this member's stats,
 * boosted by any pending shared empower. Execute starts the cooldown and falls back to the
 * GroundRingDefault prefab when effectName is not in the Effects pool. HealRoutine does the
 * healing when the animation calls back.
 */
using UnityEngine;

public class ActiveHealSkill : PlayerSkill
{
	public float baseValue;
	
	public ActiveHealSkill()
	{

	}

	public override void Execute ()
	{
		timer = new CountdownTimer(cooldownTime);
        effectName = PathologicalGames.PoolManager.Pools["Effects"].prefabs.ContainsKey(effectName) ? effectName : "GroundRingDefault";
        Transform fx = PathologicalGames.PoolManager.Pools ["Effects"].Spawn (effectName, GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "Heal";
		vfx.PlayAnim (HealRoutine);
	}

	public void HealRoutine()
	{
		effectMultiplier += nextMultiplier;
		float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
		float addHp = MathUtil.GetRegenSkillVal(member, baseValue) * boost;
		
		foreach(PartyMember pm in GameManager.Instance.partyManager.members)
		{
			pm.Heal(addHp, false);
		}
		
		effectMultiplier -= nextMultiplier;
		nextMultiplier = 0f;
	}
}
