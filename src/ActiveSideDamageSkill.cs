/*
 * Attacks on a fixed one-second beat for the skill's duration, with no cast animation. Execute
 * starts both timers at once. Update attacks whenever the one-second effectTimer runs out during
 * battle, and it checks the overall duration only at those beats. It then either resets the beat
 * or reverts and starts the cooldown.
 */
using UnityEngine;

public class ActiveSideDamageSkill : PlayerSkill
{
	GameManager gm;
	CountdownTimer effectTimer;
	float boost;
	
	public ActiveSideDamageSkill()
	{
		gm = GameManager.Instance;
	}

	public override void Update ()
	{	
		if(effectMode)
		{
			
			if(timer != null)
			{
				timer.Update();
				effectTimer.Update();
				
				if(member.placement != HeroPlacement.PARTY)
				{
					effectMode = false;
					Revert();
					return;
				}
				
				if(effectTimer.HasElapsed())
				{
					if(GameManager.battleMode)
					{
						if(Singleton<GameManager>.Instance.currentEncounter != null)
						{
							Attack();
						}
					}

					// Because this check sits inside the beat check, the effect can run up to one
					// beat past its duration.
					if(timer.HasElapsed())
					{
						Revert();
						timer = new CountdownTimer(cooldownTime);
					}
					else
					{
						effectTimer.Reset();
					}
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
			timer = null;
			effectTimer = null;
			effectMode = false;
			executed = false;
			boost = 1f;
		}
	}
	
	public override void Execute ()
	{	
		float duration = MathUtil.GetSkillDuration(member);

		effectTimer = new CountdownTimer(1f);

		timer = new CountdownTimer(duration);
		effectMode = true;
		executed = true;
	}

	void Attack()
	{
		if(GameManager.battleMode)
		{
			if(gm.currentEncounter != null && !gm.currentEncounter.IsEliminated())
			{
                // The empower is consumed only on a beat that actually attacks, and it applies to
                // that one hit alone.
                effectMultiplier += nextMultiplier;
                boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
                float damage = MathUtil.GetPeriodicSkillDamage(member) * boost;
                // The number and spawned effect appear on the sprite at the encounter's current
                // index, while AttackMonster receives a null target.
                MonsterSprite monster = gm.viewManager.monsterView.monsters[gm.currentEncounter.current];

				monster.PromptText(MathUtil.GetNumericString(damage), "SkillDamage", false);

                PathologicalGames.PoolManager.Pools ["Effects"].Spawn(effectName, monster.transform.position, Quaternion.identity);

				gm.enemyManager.AttackMonster(damage, null);

                effectMultiplier -= nextMultiplier;
                nextMultiplier = 0f;
            }
		}
	}
}
