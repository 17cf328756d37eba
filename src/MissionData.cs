using System.Collections.Generic;

/// <summary>
/// One mission of the Missions file with its encounter rows, plus the unlock, cooldown and raid
/// state that is saved. A class, so EnemyFactory edits the listed copy in place.
/// </summary>
public class MissionData
{
	public string id;
	public string name;
	public string description;
	public float tier;
	public int cooldownTime;
	public float energyReq;
	public string missionKey;
	public bool locked;
	public bool canRaid;
	public bool hasRaid;
	public CountdownTimer cooldownTimer;
	public CountdownTimer raidTimer;

	// Index-aligned, one entry per encounter row.
	public List<string> stages;
	public List<int> encounterCounts;
	public List<float> levelGains;
	public List<float> bossMultipliers;

	public Dictionary<string, float> resources;
	public List<string> loots;
	public List<float> lootNums;
	public List<float> lootChances;
}
