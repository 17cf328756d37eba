using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// memberBench is the whole roster; members are the heroes of it called into the current mission
/// (at most five, the callers check), the same objects with placement PARTY.
/// </summary>
public class PartyManager
{
	public List<PartyMember> members;
	public List<PartyMember> memberBench;
	public List<KeyValuePair<string, LootData>> loots;
	public int lootMissCount;
	// Raised by damage skills while they last; 1 means no buff.
	public float dpsMultiplier;

	GameManager gm;

	public PartyManager() {
		gm = Singleton<GameManager>.Instance;
		members = new List<PartyMember>();
		memberBench = new List<PartyMember>();
		loots = new List<KeyValuePair<string, LootData>>();
		lootMissCount = 0;
		dpsMultiplier = 1f;
	}

	/// <summary>
	/// Skills are ticked for the whole roster, so a skill whose hero left the party can end its
	/// effect. Fallen heroes get up when their death timer ends.
	/// </summary>
	public void Update() {
		foreach (PartyMember member in memberBench) {
			member.activeSkill.Update();
		}

		foreach (PartyMember member in members) {
			if (member.deathTimer != null) {
				member.deathTimer.Update();
				if (member.deathTimer.HasElapsed()) {
					member.Revive();
					if (GameManager.battleMode)
						PrepareForCombat(member);
				}
			}

			if (member.regenTimer != null) {
				member.regenTimer.Update();
				if (member.regenTimer.HasElapsed()) {
					member.Heal(MathUtil.addRegen, false);
					member.regenTimer.Reset();
				}
			}
		}
	}

	/// <summary>
	/// Queues the hero's attacks on its own attack speed; the command drops itself when the hero
	/// falls or leaves.
	/// </summary>
	public void PrepareForCombat(PartyMember member) {
		PartyAttackCommand command = new PartyAttackCommand();
		command.Init(member, member.attackSpeed);
		gm.AddPendingCommand(command);
	}

	public void AddMember(int benchIndex) {
		PartyMember member = memberBench[benchIndex];
		member.placement = HeroPlacement.PARTY;
		member.StartRegen();
		members.Add(member);
		gm.playerManager.UpdateMissionDps();
	}

	public void RemoveMember(int viewReference) {
		PartyMember member = members.Find(m => m.viewReference == viewReference);
		members.Remove(member);
		ResetMember(member);
		gm.playerManager.UpdateMissionDps();
	}

	/// <summary>
	/// Sends the whole party back to the roster at the end of a mission.
	/// </summary>
	public void ResetPartyMembers() {
		foreach (PartyMember member in members) {
			ResetMember(member);
		}
		members.Clear();
	}

	public void AddMemberToBench(PartyMember member) {
		member.placement = HeroPlacement.BENCH;
		memberBench.Add(member);
	}

	public void RemoveMemberFromBench(int benchIndex) {
		memberBench.RemoveAt(benchIndex);
	}

	public int GetBenchIndex(string name) {
		return memberBench.FindIndex(m => m.name == name);
	}

	/// <summary>
	/// A living hero that is shown, or null when none is left, in which case the player is hit.
	/// </summary>
	public PartyMember GetRandomMember() {
		List<PartyMember> alive = members.FindAll(m => !m.dead && m.viewReference != -1);
		if (alive.Count == 0)
			return null;
		return alive[Random.Range(0, alive.Count)];
	}

	public float GetTapDamage() {
		float tapDamage = 0f;
		foreach (PartyMember member in members) {
			if (!member.dead)
				tapDamage += member.tapDamage;
		}
		return tapDamage;
	}

	/// <summary>
	/// Boost is bought per mission, so a hero back on the bench drops it, as the bench save holds
	/// no boost. The attack timer is left to the queued command, which clears it.
	/// </summary>
	void ResetMember(PartyMember member) {
		member.placement = HeroPlacement.BENCH;
		member.viewReference = -1;
		member.boost = 1;
		member.dead = false;
		member.deathTimer = null;
		member.regenTimer = null;
		member.ResolveStatUpgrade();
		member.hp = member.maxHp;
	}
}
