/*
 * Drives the travel phase between encounters. Init sets up the mission's next encounter, starts
 * the monster view's move and the location bar over travelTime, and picks the music. When the
 * countdown elapses, Execute checks for mission completion. On completion it gives the rewards,
 * opens a RewardsPanel and leaves the completion routine and achievement count to the panel's
 * postRoutine.
 */
using UnityEngine;
using System.Collections;

public class TravelCommand : TimedCommand {
	
	private GameManager gm;

	public TravelCommand() {}
	
	public void Init(float travelTime) {
		reset = false;
		timer = new CountdownTimer(travelTime, false);
		gm = Singleton<GameManager>.Instance;
		// GetNextEncounter is called once per travel, so each TravelCommand prepares one
		// encounter.
		gm.enemyManager.SetupNextEncounter(gm.currentMission.GetNextEncounter());
		gm.viewManager.monsterView.StartMove(travelTime);
		// when approaching boss fight, change bgm
		gm.viewManager.locationBar.UpdateProgress(gm.currentMission, travelTime);
		if (gm.currentMission.currentStage == gm.currentMission.stages.Count-1 &&
			gm.currentMission.IsApproachingBoss())
			BGMManager.Instance.Play("Encounter", 1.0f);
		else
			BGMManager.Instance.Play("Travel", 1.0f);
	}

	public override void Update() {
		if (timer != null) {
			timer.Update();
			if (timer.HasElapsed()) {
				Execute();
			}
		}
	}
	
	public override void Execute() {
		// If the mission is not complete, Execute does nothing.
		if (gm.currentMission.IsComplete()) {
			// Show a reward panel and execute the mission completion afterwards
			GameObject panel = Resources.Load("Prefabs/GUI/RewardsPanel") as GameObject;
			GameObject currentPanel = gm.viewManager.AddPanel(panel, false, true);
			RewardsPanel rPanel = currentPanel.GetComponent<RewardsPanel>();
			// Rewards are granted before the panel opens; the panel receives the same resources
			// list only to display it.
			Mission.GiveRewards(gm.currentMission.resources, gm.partyManager.members);
			
			// Mission completion and the achievement count are deferred to this delegate, which
			// reaches the panel through the options table.
			VoidDelegate postRoutine = (() => {
				gm.currentMission.CompletionRoutine();
				AchievementManager.Instance.AddCount("ACHIEVEMENT_MISSION_POSSIBLE", 1);
			});
			
			Hashtable optionsTable = new Hashtable();
			optionsTable.Add("title", Singleton<StringsFactory>.Instance.GetString("UI_MISSION_COMPLETE"));
			optionsTable.Add("rewards", gm.currentMission.resources);
			optionsTable.Add("loots", gm.partyManager.loots);
			optionsTable.Add("postRoutine", postRoutine);
			optionsTable.Add("members", gm.partyManager.members);
			
			rPanel.Init(optionsTable);
		}
	}

}
