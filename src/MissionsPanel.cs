using UnityEngine;

/// <summary>
/// Details of the mission a map pin picked. Start pays the energy, starts the mission's cooldown
/// and sets off the mission; raid opens the raid panel for it.
/// </summary>
public class MissionsPanel : MonoBehaviour {
	public UILabel nameLabel;
	public UILabel descriptionLabel;
	public UILabel energyLabel;
	public GameObject startButton;
	public GameObject raidButton;
	public GameObject closeButton;

	private MissionData mission;
	private ScrollableMap map;

	public void ShowMission(int missionIndex) {
		GameManager gm = Singleton<GameManager>.Instance;
		map = gm.viewManager.map;
		mission = Singleton<EnemyFactory>.Instance.missions[missionIndex];
		nameLabel.text = mission.name;
		descriptionLabel.text = mission.description;
		energyLabel.text = mission.energyReq.ToString();
		// A mission on cooldown, or one the energy cannot pay for, cannot start.
		startButton.GetComponent<UIButton>().isEnabled = mission.cooldownTimer == null && gm.playerManager.GetResourceCount("Energy") >= mission.energyReq;
		// A cleared mission can be raided while no raid of it runs.
		raidButton.GetComponent<UIButton>().isEnabled = mission.canRaid && !mission.hasRaid;
		UIEventListener.Get(startButton).onClick = delegate(GameObject go) { StartMission(); };
		UIEventListener.Get(raidButton).onClick = delegate(GameObject go) { ShowRaidPanel(); };
		UIEventListener.Get(closeButton).onClick = delegate(GameObject go) { gameObject.SetActive(false); };
	}

	void StartMission() {
		GameManager gm = Singleton<GameManager>.Instance;
		gm.playerManager.UseResource("Energy", mission.energyReq);
		Singleton<EnemyFactory>.Instance.StartMissionCooldown(mission.id);
		gm.currentMission = Singleton<EnemyFactory>.Instance.GetMission(mission.id);
		// A held weakening blessing acts on each mission it lasts into.
		if(gm.playerManager.iapSkill is IAPWeakenSkill)
			gm.playerManager.iapSkill.Execute();
		gm.viewManager.locationBar.Init(gm.currentMission);
		gameObject.SetActive(false);
		gm.StartMission();
	}

	/// <summary>
	/// The raid panel shows this panel again when it is closed.
	/// </summary>
	void ShowRaidPanel() {
		GameObject prefab = Resources.Load("Prefabs/GUI/RaidPanel") as GameObject;
		Singleton<GameManager>.Instance.viewManager.AddPanel(prefab).GetComponent<RaidPanel>().Init(this, mission);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The pin that opened this panel stopped the map's input; hiding the panel lets pins be picked
	/// again. map is null until a pin has opened the panel.
	/// </summary>
	void OnDisable() {
		if(map != null)
			map.disableInput = false;
	}
}
