/*
 * Runs the combat cycle through shared GameManager state: currentEncounter, currentMission, the
 * pending and queued command lists, and the static battleMode flag. SetupNextEncounter installs a
 * group and restores its hp. StartCombat prepares party and enemies, schedules one attack command
 * per enemy, applies the mission's hp deduction, then turns battle mode on. AttackMonster applies
 * damage, records kills and boost, and rolls loot on the kill that clears the group.
 * CheckCurrentEncounter then advances the stage and either shows the mission rewards or starts
 * travel to the next encounter.
 */
using UnityEngine;
using System.Collections;

public class EnemyManager {

	GameManager gm;
	PartyView partyView;

	/// <summary>
	/// partyView is cached once here, so the view manager's partyView must already exist when this
	/// is constructed.
	/// </summary>
	public EnemyManager() {
		gm = Singleton<GameManager>.Instance;
		partyView = gm.viewManager.partyView;
	}

	public void SetupNextEncounter(EnemyGroup encounter) {
		
		// Clear the monsters
		gm.viewManager.ClearMonsters ();

		// Assign the new group of enemies
		gm.currentEncounter = encounter;
		
		// Reset the monsters hp
		gm.currentEncounter.ResetHp ();
		
		// Setup the monsters
		gm.viewManager.SetupMonsters (gm.currentEncounter);
	}

	// Prepares the players and enemies for combat
	public void StartCombat() {

		// With no encounter, nothing is prepared and battleMode keeps its previous value.
		if (gm.currentEncounter == null)
			return;

		Singleton<TutorialHandler>.Instance.DestroyPrompt();
		Singleton<TutorialHandler>.Instance.Trigger(TutorialKey.TAP_KILL);
		gm.viewManager.warningPane.ShutDown();
		gm.bgManager.Pause ();
		gm.queuedCommands.Clear ();
		partyView.EnableSkillButtons ();
		partyView.PlayGroupAnim (0, "idle", true);
		
		// Prepare enemies for combat
		gm.currentEncounter.PrepareCombat ();
		
		// Prepare parties for combat
		foreach (PartyMember member in gm.partyManager.members) {
			gm.partyManager.PrepareForCombat(member);
		}
		
		// Schedule the attacks of all enemies
		foreach (Enemy enemy in gm.currentEncounter.enemies) {
			PrepareForCombat(enemy);
		}

		// This runs after PrepareCombat has reset the group's current index to -1. A deduction of
		// 0 leaves every enemy's hp untouched.
		gm.currentEncounter.ApplyDeduction (gm.currentMission.hpDeduction);
		
		GameManager.battleMode = true;
	}

	public void PrepareForCombat(Enemy enemy) {
		EnemyAttackCommand eac = new EnemyAttackCommand ();
		// Each enemy gets its own random first-attack delay between 2 and 4 seconds.
		eac.Init (enemy, UnityEngine.Random.Range (2f, 4f));
		Singleton<GameManager>.Instance.AddPendingCommand (eac);
		// The message is the enemy name, a colon, then the localized string looked up with
		// dialogueParam.
		if (enemy.dialogue) {
			string message = enemy.name + ": " + Singleton<StringsFactory> .Instance.GetString(enemy.dialogueParam);
			System.Collections.Hashtable param = new System.Collections.Hashtable ();
			param.Add ("message", message);
			param.Add ("prefab", "CMBDialogue");
			param.Add ("storePopup", false);
			PromptManager.ShowMessageBox (param);
		}
	}

	public void CheckCurrentEncounter() {
		EnemyGroup prevGroup = gm.currentEncounter;
		// Nothing happens until every enemy in the group has hp 0 or less.
		if (prevGroup != null && prevGroup.IsEliminated ()) {
			// lootMissCount grows with each cleared encounter that dropped no loot; AttackMonster
			// passes it to GetLootChance.
			if (!gm.currentEncounter.hasLoot) {
				gm.partyManager.lootMissCount++;
			}
			gm.viewManager.ClearMonsters ();
			gm.queuedCommands.Clear();

			bool stageChanged = false;
			// The stage advances only after its last enemy group is cleared, and only then can
			// stageChanged become true.
			if( gm.currentMission.IsLastEnemy() ) {
				gm.ClearStage();

				// Proceed to the next stage
				gm.currentMission.UpdateStage(0, false);
				stageChanged = gm.currentMission.IsStageChanged();
			}

			DisplayEncounterReward (prevGroup);

			if (gm.currentMission.IsComplete ()) {

				// Mission ended. Go to main menu
				GameManager.battleMode = false;
				// UnlockLevel matches this mission id against each mission's missionKey, so
				// missions keyed by this id become unlocked. This branch neither travels nor
				// saves.
				Singleton<EnemyFactory>.Instance.UnlockRaid( gm.currentMission.id );
				Singleton<EnemyFactory>.Instance.UnlockLevel( gm.currentMission.id );
			} else {

				// Proceed with traveling
				if(stageChanged) {
					// Wait for the stage clear message to end
					StartTravel(10f);
				} else {			
					// Exactly 10 seconds is used after a stage change because StartTravel skips
					// random scaling only for that value.
					StartTravel(3.5f);
				}

				// One level of the purchased skill is consumed per cleared encounter that does not
				// finish the mission.
				if(gm.playerManager.iapSkill != null) {
					gm.playerManager.iapSkill.ConsumeLevel();
				}
				gm.SaveAsynch ();
			}
		}
	}

	public void DisplayEncounterReward(EnemyGroup prevGroup) {
		// The reward panel appears only when the mission is complete.
		if (gm.currentMission.IsComplete ()) {
			DisplayMissionReward ();
		}
	}

	// Adds the reward panel given the rewards, party and postRoutine to execute after
	public void DisplayMissionReward() { 
		Singleton<TimeManager>.Instance.Reset ();
		GameObject rewardPanel = Resources.Load ("Prefabs/GUI/RewardsPanel") as GameObject;
		GameObject rewardPanelGO = gm.viewManager.AddPanel (rewardPanel, false, true);
		RewardsPanel rp = rewardPanelGO.GetComponent<RewardsPanel> ();

		// Resources are granted before the panel opens; the panel receives postRoutine through its
		// parameters.
		Mission.GiveRewards (gm.currentMission.resources, gm.partyManager.members);
		VoidDelegate postRoutine = delegate {
			gm.currentMission.CompletionRoutine();

			AchievementManager.Instance.AddCount( "ACHIEVEMENT_MISSION_POSSIBLE", 1 );
			Singleton<TutorialHandler>.Instance.Trigger(TutorialKey.SUMMON);
		};

		System.Collections.Hashtable param = new System.Collections.Hashtable ();
		param.Add ("title", Singleton<StringsFactory>.Instance.GetString ("UI_MISSION_COMPLETE"));
		param.Add ("rewards", gm.currentMission.resources);
		param.Add ("loots", gm.partyManager.loots);
		param.Add ("postRoutine", postRoutine);
		param.Add ("members", gm.partyManager.members);
		rp.Init (param);
	}

	public void DisplayRewards(VoidDelegate postRoutine) {
		GameObject rewardPanel = Resources.Load ("Prefabs/GUI/RewardsPanel") as GameObject;
		GameObject rewardPanelGO = gm.viewManager.AddPanel (rewardPanel, false, true);
		RewardsPanel rp = rewardPanelGO.GetComponent<RewardsPanel>();
		
		System.Collections.Hashtable param = new System.Collections.Hashtable ();
		param.Add ("title", Singleton<StringsFactory>.Instance.GetString ("UI_LOOTS"));
		param.Add ("loots", gm.partyManager.loots);
		param.Add ("postRoutine", postRoutine);
		param.Add ("members", gm.partyManager.members);
		rp.Init (param);
	}

	public void StartTravel(float travelTime) {

		// Other travel times are stretched by a random factor from 1 to 2.5, unless overallCounter
		// is 0. For example, 3.5 becomes a value between 3.5 and 8.75.
		if (travelTime != 10f && gm.currentMission.overallCounter != 0) {
			travelTime *= UnityEngine.Random.Range(1f, 2.5f);
		}
        
        
        gm.bgManager.Resume();
		partyView.DisableSkillButtons ();

		// Play the walking animation
		foreach (PartyMember member in gm.partyManager.members) {
			// Dead members and members with no view (viewReference -1) keep their current
			// animation.
			if (!member.dead && member.viewReference != -1) {
				partyView.members [member.viewReference].spineAnim.state.ClearTrack (0);
				partyView.members [member.viewReference].spineAnim.state.SetAnimation (0, "walk", true);
			}
		}

		partyView.playerSprite.spineAnim.state.ClearTrack (0);
		partyView.playerSprite.spineAnim.state.SetAnimation (0, "walk", true);

		// Both command lists are emptied, so the travel command is then the only pending command.
		gm.pendingCommands.Clear ();
		gm.queuedCommands.Clear ();

		TravelCommand tc = new TravelCommand ();
		tc.Init (travelTime);
		gm.AddPendingCommand (tc);

		GameManager.battleMode = false;
		if (gm.partyManager.members.Count > 0) {

			Singleton<TutorialHandler>.Instance.Trigger(TutorialKey.TAP_HEAL);
		}
	}

	// Given an monster, deals damage to it and applies bonuses if it died
	public void AttackMonster(float damage, Enemy currentEnemy = null) {

		// If no enemy is passed, get the one in the current encounter
		if (currentEnemy == null) {
			// GetNextEnemy returns the current living enemy or advances to the next one. If none
			// remain it returns null and no damage is dealt.
			currentEnemy = gm.currentEncounter.GetNextEnemy ();
		}

		if (currentEnemy != null && currentEnemy.hp > 0) {
			currentEnemy.ApplyDamage (damage);
			// The kill branch runs only when hp is exactly 0 after the damage.
			if (currentEnemy.hp == 0) {
				if (gm.currentMission.IsLastEnemy ()) {
					gm.playerManager.missionBossKill++;
					gm.viewManager.UpdateMissionStats ();
					AchievementManager.Instance.AddCount( "ACHIEVEMENT_LIKE_A_BOSS", 1 );
					CustomLogger.LogBattle("Boss Monster Killed");
				} else {
					gm.playerManager.missionMonsterKill++;
					gm.viewManager.UpdateMissionStats ();
					CustomLogger.LogBattle("Monster Killed");
				}

				// The boost equals the enemy's boostExp plus the global MathUtil.addBoost.
				gm.playerManager.AddBoost (currentEnemy.boostExp + MathUtil.addBoost);
				gm.viewManager.UpdateMissionStats ();

				AchievementManager.Instance.AddCount( "ACHIEVEMENT_WELL_EXPERIENCED", currentEnemy.boostExp );

				// The kill that clears the encounter rolls its loot; each encounter without loot
				// raises the chance. The boss type is the one whose multiplier the stage uses.
				if (gm.currentEncounter.IsEliminated ()) {
					// If several enum values share the stage's multiplier, the last one in enum
					// order wins. If none match, NORMAL stays.
					BossEncounter bossType = BossEncounter.NORMAL;
					foreach (BossEncounter type in System.Enum.GetValues (typeof(BossEncounter)))
						if (Mission.GetBossHpMultiplier (type) == gm.currentMission.GetBossMultiplier ())
							bossType = type;
					gm.currentEncounter.hasLoot = UnityEngine.Random.Range (0f, 1f) < MathUtil.GetLootChance (gm.partyManager.lootMissCount, gm.currentMission.IsLastEnemy (), bossType);
					if (gm.currentEncounter.hasLoot)
						partyView.PlayLootAnim (gm.viewManager.monsterView.monsters [currentEnemy.viewReference].transform.position, (int)gm.currentMission.tier, gm.currentMission.overallCounter);
				}
			}
		}
	}

	/// <summary>
	/// Each living enemy goes through AttackMonster, so the kill that clears the group still rolls
	/// the loot once.
	/// </summary>
	public void AttackAllMonsters(float damage) {
		foreach(Enemy enemy in gm.currentEncounter.enemies) {
			if( enemy != null && enemy.hp > 0 )
				AttackMonster(damage, enemy);
		}
	}
}
