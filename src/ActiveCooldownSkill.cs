/*
 * Fires a party-wide ground-ring animation and, when it calls back, passes an amount derived from
 * this member's cooldown stat to the running skill timer of every other party member through
 * AddTime. Execute starts this skill's own cooldown at once, so the skill is spent even before the
 * animation finishes. BuffRoutine consumes any pending shared empower.
 */
using UnityEngine;

public class ActiveCooldownSkill : PlayerSkill
{
	public ActiveCooldownSkill ()
	{
	}

	public override void Execute ()
	{
        timer = new CountdownTimer(cooldownTime);
        effectName = PathologicalGames.PoolManager.Pools["Effects"].prefabs.ContainsKey(effectName) ? effectName : "GroundRingDefault";
        Transform fx = PathologicalGames.PoolManager.Pools ["Effects"].Spawn (effectName, GameManager.Instance.viewManager.partyView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = true;
        vfx.effectSuffix = "Default";
        vfx.PlayAnim(BuffRoutine);
	}

    public void BuffRoutine()
    {
        effectMultiplier += nextMultiplier;
        float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
        // Example: a deduct of 2 with no empower pending gives addCD 2, because boost falls back
        // to 1; if effectMultiplier lands on 1.5, addCD is 3.
        float addCD = MathUtil.GetSkillCooldownDeduct(member) * boost;

        foreach (PartyMember pm in GameManager.Instance.partyManager.members)
        {
            if (pm.viewReference == member.viewReference)
                continue;

            PlayerSkill ps = pm.activeSkill;

            if (ps.timer != null && !ps.effectMode)
            {
                ps.timer.AddTime(addCD);
            }
        }

        effectMultiplier -= nextMultiplier;
        nextMultiplier = 0f;
    }
}
