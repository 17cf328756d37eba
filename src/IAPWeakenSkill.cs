/*
 * Lowers enemy hp through the current mission's hpDeduction, and during battle also applies the
 * deduction to the live encounter. Execute does nothing without a mission. Revert subtracts only
 * from the mission and clears executed even when no mission is left.
 */
using UnityEngine;

public class IAPWeakenSkill : IAPSkill
{
	public float deduction;
	
	GameManager gm;
	
	public IAPWeakenSkill ()
	{
		gm = GameManager.Instance;
	}
	
	public override void Revert ()
	{
		if(executed)
		{
			if(gm.currentMission != null)
			{
				gm.currentMission.hpDeduction -= deduction;
			}
			executed = false;
		}
	}
	
	public override void Execute ()
	{
		Debug.Log("Activate " + name);
		
		if(gm.currentMission != null)
		{
			gm.currentMission.hpDeduction += deduction;

			if(GameManager.battleMode)
			{
				gm.currentEncounter.ApplyDeduction(deduction);
			}

			executed = true;
		}
	}
}
