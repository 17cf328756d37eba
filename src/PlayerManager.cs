using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's own state: resources ("Gold", "Energy"), inventory, artifacts, level, hp, the boost
/// exp spent on heroes during a mission, and the mission's stats. items[0] is the inventory
/// expansion; stackable items hold one entry with its count in itemStackCount.
/// </summary>
public class PlayerManager
{
	// Energy comes back one point every ENERGY_TIME seconds up to MAX_ENERGY.
	private const float ENERGY_TIME = 120f;
	private const float MAX_ENERGY = 50f;
	private const float CRIT_CHANCE = 0.1f;

	public Dictionary<string, float> resources;
	public List<InventoryItem> items;
	public Dictionary<string, int> itemStackCount;
	public List<Artifact> artifacts;
	public int invSlot;
	public IAPSkill iapSkill;

	public int level;
	public float levelExp;
	public bool levelChanged;
	public float hp;
	public float maxHp;
	public float TapDamage;
	public float tapMultiplier;
	public float critBuff;
	public float boostExp;
	public float startingBoost;

	public CountdownTimer energyTimer;
	public float inGameTime;
	public float pauseTime;

	public float missionBoost;
	public float missionBoostSpent;
	public float missionGold;
	public int missionTap;
	public float missionDamage;
	public int missionMonsterKill;
	public int missionBossKill;

	// Extra multipliers per resource added by skills, blessings and artifacts; 0 means none.
	Dictionary<string, float> resourceMultipliers;
	CountdownTimer regenTimer;
	GameManager gm;

	public PlayerManager() {
		gm = Singleton<GameManager>.Instance;
	}

	/// <summary>
	/// Sets the start values of a new player, then restores the save. Held artifacts give back
	/// their shared bonuses first, as this runs again after a download.
	/// </summary>
	public void InitAttributes() {
		if (artifacts != null) {
			foreach (Artifact artifact in artifacts)
				artifact.Revert();
		}

		level = 1;
		levelExp = 0;
		levelChanged = false;
		ResolveLevel();
		hp = maxHp;
		tapMultiplier = 1f;
		critBuff = 0;
		boostExp = 0;
		startingBoost = 0;
		resources = new Dictionary<string, float>();
		resources.Add("Gold", 0);
		resources.Add("Energy", MAX_ENERGY);
		resourceMultipliers = new Dictionary<string, float>();
		items = new List<InventoryItem>();
		items.Add(new InvExpansion());
		itemStackCount = new Dictionary<string, int>();
		artifacts = new List<Artifact>();
		invSlot = 16;
		iapSkill = null;
		energyTimer = null;
		ResetMissionStats();

		SaveManager saveManager = Singleton<SaveManager>.Instance;
		PartyManager partyManager = gm.partyManager;
		saveManager.LoadBenchMembers();
		saveManager.LoadPartyMembers();
		// The roster is saved whole, so the loaded party heroes take the place of their bench
		// copies.
		foreach (PartyMember member in partyManager.members) {
			int index = partyManager.GetBenchIndex(member.name);
			if (index != -1)
				partyManager.memberBench[index] = member;
		}
		saveManager.LoadPlayerStats();
		saveManager.LoadAchievements();
		saveManager.LoadPartyStats();
		saveManager.LoadMissionStats();
		saveManager.LoadMission();
		// After the mission, which a weakening blessing acts on.
		saveManager.LoadIAPSkillStatus();
		// A player saved while down (the party wiped) is taken down again, so the resurrect
		// choice comes back.
		if (hp == 0 && gm.currentMission != null) {
			hp = maxHp;
			ApplyDamage(maxHp);
		}
	}

	public void Update() {
		if (GetResourceCount("Energy") < MAX_ENERGY) {
			if (energyTimer == null)
				energyTimer = new CountdownTimer(ENERGY_TIME, true);
			energyTimer.Update();
			if (energyTimer.HasElapsed()) {
				AddResource("Energy", 1);
				energyTimer.Reset(ENERGY_TIME);
			}
		}
		else {
			energyTimer = null;
		}

		if (regenTimer != null) {
			regenTimer.Update();
			if (regenTimer.HasElapsed()) {
				if (hp > 0)
					Heal(MathUtil.addRegen, false);
				regenTimer.Reset();
			}
		}

		foreach (Artifact artifact in artifacts)
			artifact.Update();
	}

	#region Resources
	public float GetResourceCount(string name) {
		return resources.ContainsKey(name) ? resources[name] : 0f;
	}

	public void AddResource(string name, float count) {
		count *= GetResourceMultiplier(name);
		resources[name] = GetResourceCount(name) + count;
		if (name == "Gold" && gm.currentMission != null)
			missionGold += count;
		RefreshResource(name);
	}

	public void UseResource(string name, float count) {
		resources[name] = GetResourceCount(name) - count;
		RefreshResource(name);
	}

	/// <summary>
	/// Multipliers add up over a base of 1, e.g. a gold skill adding 0.7 gives 1.7 times the gold.
	/// </summary>
	public void AddResourceMultiplier(string name, float multiplier) {
		if (!resourceMultipliers.ContainsKey(name))
			resourceMultipliers.Add(name, 0f);
		resourceMultipliers[name] += multiplier;
	}

	public void RemoveResourceMultiplier(string name, float multiplier) {
		resourceMultipliers[name] -= multiplier;
	}

	float GetResourceMultiplier(string name) {
		return 1f + (resourceMultipliers.ContainsKey(name) ? resourceMultipliers[name] : 0f);
	}

	void RefreshResource(string name) {
		if (name == "Energy")
			gm.viewManager.partyView.RefreshEnergy();
		else
			gm.viewManager.partyView.RefreshPartyStats();
	}
	#endregion

	#region Items
	/// <summary>
	/// An artifact is listed in artifacts as well and its effect applied. Its values are first
	/// scaled by its tier and encounter, then once per level (a loaded one holds only its level).
	/// </summary>
	public void AddItem(InventoryItem item) {
		if (item.stackable && itemStackCount.ContainsKey(item.id)) {
			itemStackCount[item.id]++;
			return;
		}

		item.index = items.Count;
		items.Add(item);
		if (item.stackable)
			itemStackCount.Add(item.id, 1);

		if (item is Artifact) {
			Artifact artifact = (Artifact)item;
			int level = artifact.level;
			for (artifact.level = 0; artifact.level <= level; artifact.level++)
				artifact.UpdateValues();
			artifact.level = level;
			artifacts.Add(artifact);
			artifact.ResolveRoutine();
		}
	}

	/// <summary>
	/// Takes one of the item at index: a stack loses one, anything else leaves the list. An
	/// artifact's effect is not reverted here; breaking reverts it first.
	/// </summary>
	public void RemoveItem(int index) {
		InventoryItem item = items[index];
		if (item.stackable && itemStackCount[item.id] > 1) {
			itemStackCount[item.id]--;
			return;
		}

		if (item.stackable)
			itemStackCount.Remove(item.id);
		if (item is Artifact)
			artifacts.Remove((Artifact)item);
		items.RemoveAt(index);
		for (int i = index; i < items.Count; i++)
			items[i].index = i;
	}

	public void ConsumeItem(string id, int count, bool flag = false) {
		for (int i = 0; i < count; i++)
			RemoveItem(items.FindIndex(item => item.id == id));
	}

	public int GetItemCount(string id) {
		if (itemStackCount.ContainsKey(id))
			return itemStackCount[id];
		return items.FindAll(item => item.id == id).Count;
	}

	public bool ItemExists(string id, int count) {
		return GetItemCount(id) >= count;
	}

	/// <summary>
	/// Moves the equipment at itemIndex from the inventory to the hero's slot.
	/// </summary>
	public void Equip(int itemIndex, int slotIndex, PartyMember member) {
		member.equipments[slotIndex] = (Equipment)items[itemIndex];
		RemoveItem(itemIndex);
		member.ResolveStatUpgrade();
	}
	#endregion

	#region Level and exp
	public void ResolveLevel() {
		maxHp = MathUtil.GetPlayerHp(level);
		TapDamage = MathUtil.GetPlayerTap(level);
	}

	/// <summary>
	/// A level reached also fills energy up to the level's energy.
	/// </summary>
	public void AddExp(float exp) {
		int oldLevel = level;
		levelExp += exp;
		while (levelExp >= MathUtil.GetPlayerExpReq(level)) {
			levelExp -= MathUtil.GetPlayerExpReq(level);
			level++;
		}

		if (level > oldLevel) {
			levelChanged = true;
			ResolveLevel();
			if (GetResourceCount("Energy") < MathUtil.GetPlayerEnergy(level)) {
				resources["Energy"] = MathUtil.GetPlayerEnergy(level);
				RefreshResource("Energy");
			}
		}
	}

	/// <summary>
	/// Boost exp is earned during a mission and spent on calling and boosting heroes.
	/// </summary>
	public void AddBoost(float boost) {
		boost *= GetResourceMultiplier("Boost");
		boostExp += boost;
		missionBoost += boost;
		gm.viewManager.partyView.RefreshExp(0f);

		// The first time boost exp pays for a call, then for a boost, the prompt shows; one at a
		// time, so the boost prompt waits for the next boost exp while the call prompt shows.
		TutorialHandler tutorial = Singleton<TutorialHandler>.Instance;
		if (gm.currentMission != null && !tutorial.triggers[TutorialKey.CALL] &&
			gm.partyManager.memberBench.Exists(m => m.placement == HeroPlacement.BENCH && MathUtil.GetHeroSummonCost(m) <= boostExp))
			tutorial.Trigger(TutorialKey.CALL);
		else if (gm.partyManager.members.Exists(m => MathUtil.GetHeroBoostCost(m) <= boostExp))
			tutorial.Trigger(TutorialKey.BOOST);
	}

	public void SpendExp(float exp) {
		boostExp -= exp;
		missionBoostSpent += exp;
	}
	#endregion

	#region Battle
	/// <summary>
	/// The player is hit only when no hero is left standing, so at 0 hp the whole party is down
	/// and the resurrect panel opens. Attacks on both sides wait while the player is at 0.
	/// </summary>
	public void ApplyDamage(float damage) {
		if (hp == 0)
			return;

		hp -= damage;
		if (hp <= 0)
			hp = 0;

		HeroSprite sprite = gm.viewManager.partyView.playerSprite;
		sprite.lifebar.SetValue(hp / maxHp);
		if (hp == 0) {
			sprite.MarkAsInactive();
			GameObject prefab = Resources.Load("Prefabs/GUI/ResurrectPanel") as GameObject;
			gm.viewManager.AddPanel(prefab, false, true);
		}
	}

	/// <summary>
	/// showText brightens the life bar.
	/// </summary>
	public void Heal(float amount, bool showText = true) {
		hp += amount;
		if (hp > maxHp)
			hp = maxHp;
		gm.viewManager.partyView.playerSprite.lifebar.SetValue(hp / maxHp, "Heal", showText);
	}

	/// <summary>
	/// During a mission the player heals MathUtil.addRegen every second.
	/// </summary>
	public void StartRegen() {
		regenTimer = new CountdownTimer(1f);
	}

	public void StopRegen() {
		regenTimer = null;
	}

	/// <summary>
	/// The extra tap multiplier of a critical tap, or 0. A crit lands one tap in ten and, with
	/// the base multiplier of 1, hits 2 to 3 times as hard, plus critBuff percent.
	/// </summary>
	public float GetCrit() {
		if (Random.Range(0f, 1f) < CRIT_CHANCE)
			return Random.Range(1f, 2f) + critBuff * 0.01f;
		return 0f;
	}

	/// <summary>
	/// Blessing bought by praying: a random paid skill, active for its number of encounters.
	/// </summary>
	public void GetIAPSkill() {
		iapSkill = Singleton<SkillFactory>.Instance.GetRandomIAPSkill();
		iapSkill.Execute();
		gm.viewManager.partyView.UpdateIAPSkill();
	}
	#endregion

	#region Mission stats
	/// <summary>
	/// missionDamage holds the party's current damage per second.
	/// </summary>
	public void UpdateMissionDps() {
		missionDamage = 0f;
		foreach (PartyMember member in gm.partyManager.members)
			missionDamage += member.GetCurrentDPS();
		gm.viewManager.UpdateMissionStats();
	}

	public void ResetMissionStats() {
		missionBoost = 0;
		missionBoostSpent = 0;
		missionGold = 0;
		missionTap = 0;
		missionDamage = 0;
		missionMonsterKill = 0;
		missionBossKill = 0;
	}
	#endregion
}
