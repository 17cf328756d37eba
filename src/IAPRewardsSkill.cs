/*
 * Adds a fixed multiplier to each listed resource on Execute and removes it on Revert. Revert acts
 * only while executed is set. ConsumeLevel in the base class calls Revert once the levels run out.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPRewardsSkill : IAPSkill
{
	public List<string> resources;

	public float multiplier;

	GameManager gm;

	public IAPRewardsSkill ()
	{
		gm = GameManager.Instance;
	}

	public override void Revert ()
	{
		if(executed)
		{
			foreach(string res in resources)
			{
				gm.playerManager.RemoveResourceMultiplier(res, multiplier);
			}
			executed = false;
		}
	}

	public override void Execute ()
	{
		Debug.Log("Activate " + name);

		foreach(string res in resources)
		{
			gm.playerManager.AddResourceMultiplier(res, multiplier);
		}

		executed = true;
	}
}
