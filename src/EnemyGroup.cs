using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class EnemyGroup {

	public string name;
	public List<Enemy> enemies;
	public int current;
	public float acquiredBoost;
	public bool hasLoot;

	public EnemyGroup() {
		enemies = new List<Enemy>();
		acquiredBoost = 0;
		hasLoot = false;
	}

	public void PrepareCombat() {
		current = -1;
	}

	public Enemy GetRandomEnemy() {
		List<Enemy> enemyList = enemies.Where(e => e.hp > 0).ToList();
		int rand = UnityEngine.Random.Range (0, enemyList.Count);
		// The range is taken before the empty check. With no live enemies, Range(0, 0) returns 0
		// and is never used as an index.
		return (enemyList.Count > 0) ? enemyList[rand] : null;
	}

	// Sets the current enemy given that there exists
	// A valid next enemy in the list
	public Enemy GetNextEnemy() {
		// current == -1 means no enemy has been picked yet. A live current enemy is kept, so
		// enemies are fought in list order.
		if (current != -1 && enemies [current].hp > 0)
			return enemies [current];
		do {
			current++;
			if (current < enemies.Count && enemies [current].hp > 0)
				return enemies [current];
		} while(current < enemies.Count);
		// Resetting to -1 when every enemy is dead lets the next call scan from the start again.
		current = -1;
		return null;
	}

	public void ResetHp() {
		foreach (Enemy enemy in enemies) {
			enemy.hp = enemy.maxHp;
		}
	}

	public float GetCollectiveHp() {
		float collectve = 0;
		// The sum starts at current, so already-passed enemies are left out; with no enemy picked
		// (current is -1) it starts at the first.
		for (int i = Math.Max(current, 0); i < enemies.Count; i++) {
			collectve += enemies [i].hp;
		}
		return collectve;
	}

	public float GetCollectiveMaxHp() {
		float collectve = 0;
		foreach (Enemy enemy in enemies) {
			collectve += enemy.maxHp;
		}
		return collectve;
	}

	public Dictionary<string, float> GetRewards() {
		Dictionary<string, float> rewards = new Dictionary<string, float> ();

		// Gold is granted to the player right here, so each call adds gold again.
		int gold = MathUtil.GetEncounterGold (this);
		if (gold > 0) {
			rewards.Add ("Gold", gold);
			Singleton<GameManager>.Instance.playerManager.AddResource ("Gold", gold);
			Singleton<GameManager>.Instance.viewManager.UpdateMissionStats ();
		}

		rewards.Add ("Boost", acquiredBoost);
		return rewards;
	}

	public bool IsEliminated() {
		foreach (Enemy enemy in enemies) {
			if (enemy.hp > 0)
				return false;
		}
		return true;
	}

	public void ApplyDeduction(float percentage) {
		if (percentage == 0) {
			return;
		}
		Debug.Log ("Apply Deduction: " + percentage.ToString ());
		foreach (Enemy enemy in enemies) {
			// The damage is hp * percentage. For example, 200 hp with 0.25 takes 50 damage.
			enemy.ApplyDamage (enemy.hp * percentage);
		}
	}
}
