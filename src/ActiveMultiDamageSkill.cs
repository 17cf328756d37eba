/*
 * Deals splash damage to all remaining enemies of the current encounter. Execute starts the
 * cooldown and substitutes GroundRingDefault for an unknown effectName. It returns without an
 * animation when there is no encounter or it is eliminated. Otherwise DamageRoutine, called back
 * by the animation, shows damage on each remaining sprite and passes the boosted amount to
 * AttackAllMonsters.
 */
using UnityEngine;

public class ActiveMultiDamageSkill : PlayerSkill
{
	GameManager gm;

	public ActiveMultiDamageSkill()
	{
		gm = GameManager.Instance;
	}
	
	public override void Execute ()
	{
		timer = new CountdownTimer(cooldownTime);
        // The fallback is written back into effectName, so later casts use it too.
        effectName = PathologicalGames.PoolManager.Pools["Effects"].prefabs.ContainsKey(effectName) ? effectName : "GroundRingDefault";

        if (gm.currentEncounter == null || gm.currentEncounter.IsEliminated()) 
        {
			return;
		}

        Transform fx = PathologicalGames.PoolManager.Pools["Effects"].Spawn(effectName, GameManager.Instance.viewManager.monsterView.transform.position, Quaternion.identity);
        GroupVfx vfx = fx.GetComponent<GroupVfx>();
        vfx.party = false;
        vfx.effectSuffix = "ThousandArrows";
		vfx.PlayAnim(DamageRoutine);
	}

    public void DamageRoutine()
    {
        if (!GameManager.battleMode)
            return;

        effectMultiplier += nextMultiplier;
        float boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
        float damage = MathUtil.GetSkillSplashDamage(member) * boost;
        EnemyGroup encounter = gm.currentEncounter;
        
        // Starts at encounter.current and indexes sprites by enemy position, so enemies before
        // current get no number.
        for (int i = encounter.current; i < encounter.enemies.Count; i++)
        {
            gm.viewManager.monsterView.monsters[i].PromptText(MathUtil.GetNumericString(damage), "SkillDamage", false);
            gm.viewManager.monsterView.monsters[i].ShakeSprite();
        }
        
        SFXManager.Instance.Play("Explode", 1f);
        gm.enemyManager.AttackAllMonsters(damage);

        effectMultiplier -= nextMultiplier;
        nextMultiplier = 0f;
    }
}
