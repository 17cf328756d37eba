/*
 * Plain data record describing one loot entry and its sprite.
 */
using UnityEngine;

public class LootData
{
	public string name;
	public float count;
	public int tier;
	public int encounter;
	public string spriteName;
}
