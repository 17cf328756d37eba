using System.Collections.Generic;

/// <summary>
/// An achievement with goals reached in order. goals, resourceNames, resourceCounts, done and
/// claimed are index-aligned; currentGoal is the next goal to reach, and each reached goal pays its
/// reward once claimed.
/// </summary>
public class GameAchievement
{
	public string name;
	public float progress;
	public int currentGoal;
	public List<float> goals;
	public List<string> resourceNames;
	public List<int> resourceCounts;
	public List<bool> done;
	public List<bool> claimed;

	public GameAchievement(string name) {
		this.name = name;
		goals = new List<float>();
		resourceNames = new List<string>();
		resourceCounts = new List<int>();
		done = new List<bool>();
		claimed = new List<bool>();
	}

	public bool IsComplete() {
		return currentGoal >= goals.Count;
	}

	/// <summary>
	/// The first reached goal whose reward is not claimed yet, or -1.
	/// </summary>
	public int GetClaimIndex() {
		for (int i = 0; i < goals.Count; i++) {
			if (done[i] && !claimed[i])
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Pays the reward of GetClaimIndex; the claim button is enabled only when there is one.
	/// </summary>
	public void ClaimResource() {
		int index = GetClaimIndex();
		PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
		if (resourceNames[index] == "Boost")
			pm.AddBoost(resourceCounts[index]);
		else
			pm.AddResource(resourceNames[index], resourceCounts[index]);
		claimed[index] = true;
	}
}
