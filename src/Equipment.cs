/*
 * Equipment item holding a type, a tier and named stat bonuses that Resolve adds onto one party
 * member.
 */
using UnityEngine;
using System.Collections.Generic;

public class Equipment : InventoryItem
{
	public string equipType;
    public float tier;

    public Dictionary<string, float> bonus;

	public Equipment ()
	{
	}

    public void Resolve(PartyMember member)
    {
        foreach (var pair in bonus)
        {
            // Only Hp, Tap and Dps keys have an effect; an Hp bonus also refills current hp to the
            // new maximum.
            switch (pair.Key)
            {
                case "Hp":
                    member.maxHp += pair.Value;

                    member.hp = member.maxHp;
                    break;
                
                case "Tap":
                    member.tapDamage += pair.Value;
                    break;
                
                case "Dps":
                    member.dps += pair.Value;
                    break;
            }
        }
    }
}
