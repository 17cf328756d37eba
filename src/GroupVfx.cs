using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill effect on a whole side: at its hit every shown hero (party) or monster gets the effect
/// "VFX" + effectSuffix before the skill's callback runs.
/// </summary>
public class GroupVfx : AttackVfx
{
	public bool party;
	public string effectSuffix;

	protected override void Hit(VoidDelegate onHit)
	{
		GameManager gm = Singleton<GameManager>.Instance;
		IEnumerable<MonoBehaviour> sprites = party ? (IEnumerable<MonoBehaviour>)gm.viewManager.partyView.members : gm.viewManager.monsterView.monsters;
		foreach(MonoBehaviour sprite in sprites)
		{
			if(sprite.gameObject.activeInHierarchy)
				gm.Spawn("Effects", "VFX" + effectSuffix, sprite.transform.position, Quaternion.identity);
		}
		onHit();
	}
}
