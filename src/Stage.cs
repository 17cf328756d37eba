/*
 * One mission stage, with weighted pools of normal and boss enemies and a background prefab name.
 * Each pick rolls an int below maxNormalProb or maxBossProb and takes the first enemy whose
 * threshold in normalChances or bossChances is at least the roll, so the chance lists work as
 * ascending cumulative thresholds. Picked enemies are fresh copies, so the hp the mission sets on
 * them leaves the templates unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Json;
using DarkTonic.MasterAudio;

public class Stage
{
	public string 			name;
	public List<Enemy> 		normalEnemies;
	public List<Enemy> 		bossEnemies;
	public List<int> 		normalChances;
	public List<int> 		bossChances;
    public int              maxNormalProb;
    public int              maxBossProb;
	public string 			background;

	public Stage() {}

	public EnemyGroup GetNormalEncounter()
	{
		float totalPercentage = 0f;
		EnemyGroup group = new EnemyGroup();
		group.name = name;
		group.enemies = new List<Enemy>();
		// Enemies are added until there are 5, three picks in a row fail, or the hp shares reach
		// 0.9. With shares of 0.4, two picks total 0.8 and the loop goes on; a third 0.4 would
		// reach 1.2, so that pick fails.
		int failedRngCounter = 0;
        do
		{
			Enemy enemy  = GetNormalEnemy(totalPercentage);
            if (enemy != null)
            {
                group.enemies.Add(enemy);
                totalPercentage += enemy.hpPercentage;
                failedRngCounter = 0;
            }
            else
            {
                failedRngCounter++;
            }
		} while (group.enemies.Count < 5 && failedRngCounter < 3 && totalPercentage < 0.9f);
		return group;
	}

	public Enemy GetNormalEnemy(float totalPercentage)
	{
		int rng = UnityEngine.Random.Range(0, maxNormalProb);
		for (int j = 0; j < normalChances.Count; j++)
		{
			// The first matching threshold decides. If that enemy would push the total above 1 (a
			// total of about 1 is allowed), null is returned and no other enemy is tried.
			if (rng <= normalChances[j])
			{
                float newPercentage = normalEnemies[j].hpPercentage + totalPercentage;
                if (newPercentage < 1f || Mathf.Approximately(newPercentage, 1f))
                {
                    // Hp and boost values are not copied here; Mission's GetNextEncounter sets
                    // them.
                    return new Enemy()
                    {
                        name = normalEnemies[j].name,
                        hpPercentage = normalEnemies[j].hpPercentage,
                        spineAnim = normalEnemies[j].spineAnim,
                        skin = normalEnemies[j].skin,
                        dialogue = normalEnemies[j].dialogue,
                        dialogueParam = normalEnemies[j].dialogueParam
                    };
                }
                else
                {
                    return null;
                }
			}
		}

		return null;
	}

	/// <summary>
	/// A boss encounter holds exactly one entry, the result of GetBossEnemy.
	/// </summary>
	public EnemyGroup GetBossEncounter()
	{
		EnemyGroup group = new EnemyGroup();
		group.name = name;
		group.enemies = new List<Enemy>();
		group.enemies.Add(GetBossEnemy());
		return group;
	}

	public Enemy GetBossEnemy()
	{
		// Unlike a normal pick, the boss copy also carries the template's hp and boost values,
		// which GetNextEncounter then overwrites.
		int rng = UnityEngine.Random.Range(0, maxBossProb);
		for (int j = 0; j < bossChances.Count; j++)
		{
			if (rng <= bossChances[j])
			{
				return new Enemy()
				{
					name = bossEnemies[j].name,
					maxHp = bossEnemies[j].maxHp,
					hp = bossEnemies[j].hp,
					boostExp = bossEnemies[j].boostExp,
					hpPercentage = bossEnemies[j].hpPercentage,
					spineAnim = bossEnemies[j].spineAnim,
					skin = bossEnemies[j].skin,
					dialogue = bossEnemies[j].dialogue,
					dialogueParam = bossEnemies[j].dialogueParam
				};
			}
		}

		return null;
	}
}
