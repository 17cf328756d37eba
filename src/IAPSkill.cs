/*
 * Base for purchased skills that last a count of levels. ConsumeLevel counts down and, at exactly
 * zero, reverts the skill and clears the player's iapSkill. A count already at zero or below only
 * keeps falling.
 */
using UnityEngine;

public abstract class IAPSkill
{
	public string name;
	public string description;
	
	public int levelNum;
	
	public bool executed;


	public virtual void ConsumeLevel()
	{
		levelNum--;
		if(levelNum == 0)
		{
			Revert();
			GameManager.Instance.playerManager.iapSkill = null;
		}
		GameManager.Instance.viewManager.partyView.UpdateIAPSkill();

		Debug.Log(name+" "+levelNum+" levels left.");
	}

	public virtual void Revert()
	{

	}


	public abstract void Execute();
}
