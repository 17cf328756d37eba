using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the achievements by name. Each counts what the game reports through AddCount and has
/// three goals paid in gold; a save replaces the whole table.
/// </summary>
public class AchievementManager : Singleton<AchievementManager>
{
	public Dictionary<string, GameAchievement> achievements;

	void Awake() {
		achievements = new Dictionary<string, GameAchievement>();
		// Missions completed.
		Add("ACHIEVEMENT_MISSION_POSSIBLE", new float[] { 1, 10, 50 }, new int[] { 5, 20, 50 });
		// Bosses killed.
		Add("ACHIEVEMENT_LIKE_A_BOSS", new float[] { 1, 10, 50 }, new int[] { 5, 20, 50 });
		// Boost exp earned from kills.
		Add("ACHIEVEMENT_WELL_EXPERIENCED", new float[] { 100, 1000, 10000 }, new int[] { 5, 20, 50 });
		// Damage dealt by the heroes' attacks.
		Add("ACHIEVEMENT_ELITE_ARMY", new float[] { 1000, 100000, 10000000 }, new int[] { 5, 20, 50 });
		// Damage dealt by taps.
		Add("ACHIEVEMENT_GOD_FINGER", new float[] { 500, 50000, 5000000 }, new int[] { 5, 20, 50 });
	}

	void Add(string name, float[] goals, int[] gold) {
		GameAchievement achievement = new GameAchievement(name);
		for (int i = 0; i < goals.Length; i++) {
			achievement.goals.Add(goals[i]);
			achievement.resourceNames.Add("Gold");
			achievement.resourceCounts.Add(gold[i]);
			achievement.done.Add(false);
			achievement.claimed.Add(false);
		}
		achievements.Add(name, achievement);
	}

	/// <summary>
	/// Adds to the progress and marks every goal it now reaches as done.
	/// </summary>
	public void AddCount(string achievementName, float count) {
		GameAchievement achievement = achievements[achievementName];
		achievement.progress += count;
		while (!achievement.IsComplete() && achievement.progress >= achievement.goals[achievement.currentGoal]) {
			achievement.done[achievement.currentGoal] = true;
			achievement.currentGoal++;
		}
	}
}
