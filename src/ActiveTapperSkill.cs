/*
 * Calls Tap on the tap area at a rate set by the member's periodic count, for the skill's
 * duration. Execute consumes the pending empower once and keeps it in boost, which every tap
 * passes on. Update taps on each effectTimer beat during battle and checks the duration only on
 * those beats.
 */
using UnityEngine;

public class ActiveTapperSkill : PlayerSkill
{
	CountdownTimer effectTimer;
	float boost;
	TapArea tapArea;
	
	public ActiveTapperSkill()
	{
		tapArea = GameManager.Instance.viewManager.tapArea;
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
							tapArea.Tap(0f, 0f, boost);
						}
					}
					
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
		effectMultiplier += nextMultiplier;
		boost = (effectMultiplier == 0f) ? 1f : effectMultiplier;
		
		float duration = MathUtil.GetSkillDuration(member);

		timer = new CountdownTimer(duration);
		// Example: a periodic count of 4 gives a 0.25-second beat, about four taps per second.
		effectTimer = new CountdownTimer(1f / MathUtil.GetPeriodicSkillCount(member));
		effectMode = true;
		executed = true;
		
		effectMultiplier -= nextMultiplier;
		nextMultiplier = 0f;
	}
}
