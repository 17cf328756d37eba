/*
 * Party skill holding a public multiplier; its Resolve override has an empty body.
 */
using UnityEngine;

public class SingleDPSSkill : PartySkill
{
	public float multiplier;

	public SingleDPSSkill ()
	{

	}


	public override void Resolve ()
	{
	}
}
