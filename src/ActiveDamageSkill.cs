/*
 * Hits the next enemy of the current encounter with a single skill strike. Execute starts the
 * cooldown before looking for a target, so the skill is spent even when there is none. The chosen
 * enemy is kept in a field for DamageRoutine, which the attack animation calls back to show the
 * number, shake the sprite and deal the boosted damage.
 */
using UnityEngine;

public class ActiveDamageSkill : PlayerSkill
{
	GameManager gm;
	Enemy target;
	
	public ActiveDamageSkill()
	{
		gm = GameManager.Instance;
	}
	
	public override void Execute ()
	{
		timer = new CountdownTimer(cooldownTime);
		target = gm.currentEncounter.GetNextEnemy();

        if(target == null)
        {
            return;
        }

        Transform fx = PathologicalGames.PoolManager.Pools ["Effects"].Spawn(effectName, gm.viewManager.monsterView.monsters[target.viewReference].transform.position, Quaternion.identity);
		AttackVfx vfx = fx.GetComponent<AttackVfx>();
		vfx.PlayAnim(DamageRoutine);
	}

    public void DamageRoutine()
    {
        // Outside battle it returns before touching the shared empower, so any pending
        // nextMultiplier stays for a later skill.
        if (!GameManager.battleMode)
            return;
        
        SFXManager.Instance.Play("Bash", 1f);
        
        effectMultiplier += nextMultiplier;
        float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
        float damage = MathUtil.GetSkillDamage(member) * boost;
        gm.viewManager.monsterView.monsters[target.viewReference].PromptText(MathUtil.GetNumericString(damage), "SkillDamage", false);
        gm.viewManager.monsterView.monsters[target.viewReference].ShakeSprite();
        gm.enemyManager.AttackMonster(damage, target);

        effectMultiplier -= nextMultiplier;
        nextMultiplier = 0f;
    }
}
