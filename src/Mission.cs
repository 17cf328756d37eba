/*
 * Runs a mission as a sequence of stages, each with a set number of encounters that ends in a
 * boss. currentStage starts at -1; UpdateStage advances it and swaps the pooled background.
 * GetNextEncounter builds each enemy group with hp scaled by the accumulated level gain and the
 * stage's boss multiplier. Loot comes from parallel lists of name, count and chance, which
 * SetupLootChances sorts by chance before GetRandomLoot uses them. A static helper grants a reward
 * dictionary to the player and party, and CompletionRoutine resets state when the mission ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Json;
using DarkTonic.MasterAudio;
using PathologicalGames;

public class Mission 
{
	public string 				id;
	public string 				name;
	public string 				description;
	/// <summary>
	/// stages, encounterCounts, levelGains and bossMultipliers are indexed by stage, so each needs
	/// one entry per stage.
	/// </summary>
	public List<Stage> 			stages;
	public List<int> 			encounterCounts;
	public List<float> 			levelGains;
	public List<float> 			bossMultipliers;
	/// <summary>
	/// loots, lootNums and lootChances are parallel lists: index i of each describes the same loot.
	/// </summary>
	public List<string> 		loots;
	public List<float> 			lootNums;
	public List<float> 			lootChances;
	public Dictionary<string, float> resources;

	public float 				tier;

	public int 					currentStage;
	public int					currentEncounter;
	public int					overallCounter;
	/// <summary>
	/// The sum of max hp over the current encounter's enemies, set by GetNextEncounter.
	/// </summary>
	public float 				encounterHp;
	public float				hpDeduction;
	public float 				totalLevelGain;
	private Transform			bgObj;
    private GameObject bgPrefab;
    private float               maxProb;

	public Mission ()
	{
		resources = new Dictionary<string, float>();
		currentStage = -1;
		overallCounter = 0;
		encounterHp = 0f;
		totalLevelGain = 0f;
	}
	
	public EnemyGroup GetNextEncounter()
	{
		EnemyGroup encounter = null;
		// Each encounter adds an equal share of the stage's level gain: a gain of 10 over 5
		// encounters adds 2 each time, and totalLevelGain keeps growing across stages.
		float levelGain = levelGains[currentStage] / encounterCounts[currentStage];
        totalLevelGain += levelGain;
        // This local hides the field of the same name. It holds the base hp from the formula,
        // while the field receives the summed enemy hp below.
        float encounterHp = MathUtil.GetEncounterHp(this, totalLevelGain);

		currentEncounter++;
		overallCounter++;

		// currentEncounter has just been incremented, so the boss group comes when it reaches the
		// stage's encounter count, for example on the 5th encounter of 5.
		if (IsLastEnemy())
		{
			encounter = stages[currentStage].GetBossEncounter();
		}
		else
		{
			encounter = stages[currentStage].GetNormalEncounter();
		}

		float totalHp = 0f;
		foreach (Enemy enemy in encounter.enemies)
		{
			float deduction = IsLastEnemy() ? MathUtil.bossHpReduction : MathUtil.enemyHpReduction;
            // Each enemy takes its hpPercentage share of the base hp, multiplied by the boss
            // multiplier on the last encounter, minus a flat reduction that differs for boss and
            // normal groups.
            enemy.maxHp = enemy.hpPercentage * encounterHp * GetBossMultiplier() - deduction;
			enemy.hp = enemy.maxHp;
            enemy.boostExp = MathUtil.GetEncounterBoost(enemy);
            totalHp += enemy.maxHp;
		}
		this.encounterHp = totalHp;

		// The warning pane starts under the same condition as the boss pick above.
		if (IsApproachingBoss())
		{
			NGUITools.SetActiveSelf(Singleton<GameManager>.Instance.viewManager.warningPane.gameObject, true);
			Singleton<GameManager>.Instance.viewManager.warningPane.Begin();
		}

		return encounter;
	}

	/// <summary>
	/// Sets the encounter counter and advances the stage; past the last stage the background is
	/// removed. When not instant, the background work runs in the overlay callback and reads
	/// currentStage once the flash ends. The first stage always spawns a background; later stages
	/// respawn only when the stage name differs from the previous one.
	/// </summary>
	public void UpdateStage(int currentEncounter, bool instant)
	{
		this.currentEncounter = currentEncounter;
        currentStage++;
        
        
        if (IsComplete())
        {
            DestroyBackground();
        }
        else 
        {
            if (instant)
            {
                UpdateBackground();
            }
            else
            {
                Singleton<GameManager>.Instance.viewManager.FlashOverlay(1.5f, delegate
                {
                    if (currentStage == 0)
                    {
                        UpdateBackground();
                    }
                    else if (IsStageChanged())
                    {
                        DestroyBackground();
                        UpdateBackground();
                    }
                    Singleton<GameManager>.Instance.viewManager.HideOverlay(1.5f, null);
                });
            }
        }
	}

	public void DestroyBackground()
	{
		if (bgObj != null)
		{
            Singleton<GameManager>.Instance.Despawn("Background", bgObj);
		}
	}

	public void UpdateBackground()
	{
		// Spawns from the "Background" pool at a fixed position and hands its BackgroundManager to
		// the game manager.
		bgObj = PoolManager.Pools["Background"].Spawn(stages[currentStage].background, new Vector3(-15.57f, -15.68f, 0.0f), Quaternion.identity);
        Singleton<GameManager>.Instance.bgManager = bgObj.GetComponent<BackgroundManager>();
	}
	
	public bool IsLastEnemy()
	{
		return currentEncounter == encounterCounts[currentStage];
	}

	public bool IsApproachingBoss()
	{
		return currentEncounter == encounterCounts[currentStage];
	}
	
	public bool IsComplete()
	{
		// Stages run from 0 to stages.Count - 1, so currentStage == stages.Count means all of them
		// are done.
		return currentStage == stages.Count;
	}

	/// <summary>
	/// Boost and Exp are handled first, and Exp goes to every listed member and to the player.
	/// Other keys become items when the item factory knows them and resources otherwise. The item
	/// loop runs while i &lt; Value, so a value of 2.5 adds 3 copies.
	/// </summary>
	public static void GiveRewards(Dictionary<string, float> resources, List<PartyMember> expMembers)
	{
        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;

        if (resources.ContainsKey("Boost"))
		{
			pm.AddBoost(resources["Boost"]);
		}

        if (resources.ContainsKey("Exp"))
        {
            foreach (PartyMember pMember in expMembers)
            {
                pMember.AddExp(resources["Exp"]);
            }
            pm.AddExp(resources["Exp"]);
        }

        Singleton<GameManager>.Instance.viewManager.UpdateMissionStats();
		Singleton<GameManager>.Instance.viewManager.partyView.RefreshExp(0f);

		foreach (KeyValuePair<string, float> reward in resources)
		{
			if (reward.Key == "Boost" || reward.Key == "Exp")
			{
				continue;
			}
			else
			{
				InventoryItem item = Singleton<ItemFactory>.Instance.GetItem(reward.Key);
				if (item == null)
				{
					pm.AddResource(reward.Key, reward.Value);
				}
				else
				{
					for (int i = 0; i < reward.Value; i++)
					{
						pm.AddItem(item);
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Stops regeneration, heals fully, and resets the party and views. It clears the current
	/// mission before saving, so the save runs without it.
	/// </summary>
	public void CompletionRoutine()
	{
		GameManager gm = Singleton<GameManager>.Instance;

		gm.playerManager.StopRegen();
		gm.playerManager.Heal(gm.playerManager.maxHp, false);
        gm.partyManager.lootMissCount = 0;
		gm.partyManager.ResetPartyMembers();
		gm.viewManager.partyView.Refresh();
		gm.playerManager.boostExp = 0f;
		gm.viewManager.partyView.RefreshExp(0f);
		gm.viewManager.partyView.RefreshPartyStats();
		gm.viewManager.partyView.playerSprite.MarkAsActive();
		gm.viewManager.ShowMissionView();
		gm.viewManager.locationBar.Reset();
		gm.viewManager.monsterView.StopMove();

		gm.currentMission = null;

		gm.SaveAsynch();
	}
		
	public static float GetBossHpMultiplier(BossEncounter type)
	{
		// Boss types not listed keep a multiplier of 1.
		float multiplier = 1f;
		switch (type)
		{
		case BossEncounter.MINI_BOSS:
			multiplier = 1.9f;
			break;
		case BossEncounter.NORMAL:
			multiplier = 2.5f;
			break;
		case BossEncounter.SUPER_BOSS:
			multiplier = 3.1f;
			break;
		}
		return multiplier;
	}
		
	public float GetBossMultiplier()
	{
		return IsLastEnemy() ? bossMultipliers[currentStage] : 1f;
	}

	public bool IsStageChanged()
	{
		// The bounds checks make sure currentStage and currentStage - 1 are both valid indices
		// before the names are compared.
		return currentStage > 0 && currentStage < stages.Count && stages[currentStage].name != stages[currentStage - 1].name;
	}

    /// <summary>
    /// Must run before GetRandomLoot: after sorting, the last chance is the largest, and it becomes
    /// the upper bound of the roll.
    /// </summary>
    public void SetupLootChances()
    {
        SortLoot(0, lootChances.Count - 1);
        maxProb = lootChances[lootChances.Count - 1];
    }

    /// <summary>
    /// Quicksort of lootChances in ascending order, from first to last inclusive.
    /// </summary>
    public void SortLoot(int first, int last)
    {
        if (first < last)
        {
            int pivot = PartitionLoot(first, last);
            SortLoot(first, pivot - 1);
            SortLoot(pivot + 1, last);
        }
    }

    /// <summary>
    /// Takes the first element as pivot, moves every value not above it to the left, then places
    /// the pivot after them. For chances 0.5, 0.2, 0.8 the result is 0.2, 0.5, 0.8, and index 1 is
    /// returned.
    /// </summary>
    public int PartitionLoot(int first, int last)
    {
        float pivotValue = lootChances[first];
        int left = first;
        for (int i = first + 1; i <= last; i++)
        {
            if (lootChances[i] <= pivotValue)
            {
                left++;
                SwapLootData(left, i);
            }
        }
        SwapLootData(first, left);
        return left;
    }

    /// <summary>
    /// Swaps all three parallel lists so each loot keeps its own count and chance.
    /// </summary>
    public void SwapLootData(int index1, int index2)
    {
        string string_tmp = loots[index1];
        loots[index1] = loots[index2];
        loots[index2] = string_tmp;

        float num_tmp = lootNums[index1];
        lootNums[index1] = lootNums[index2];
        lootNums[index2] = num_tmp;

        float prob_tmp = lootChances[index1];
        lootChances[index1] = lootChances[index2];
        lootChances[index2] = prob_tmp;
    }

    /// <summary>
    /// The sorted chances act as cumulative thresholds: with 0.3, 0.7 and 1.0, a roll of 0.5 picks
    /// index 1. The pair (null, 0) is returned when no threshold matches.
    /// </summary>
    public KeyValuePair<string, float> GetRandomLoot()
    {
        float rng = UnityEngine.Random.Range(0f, maxProb);

        for (int i = 0; i < lootChances.Count; i++)
        {
            if (rng <= lootChances[i])
            {
                return new KeyValuePair<string, float>(loots[i], lootNums[i]);
            }
        }

        return new KeyValuePair<string, float>(null, 0f);
    }
}
