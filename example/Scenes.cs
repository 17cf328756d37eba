// The host's part: the two scenes Unity would load, and the one table of scene and prefab data the game
// cannot run without. Everything else in them is a placeholder (see stubs/UnityEngine/Host.cs).
using PathologicalGames;
using StandIn;
using UnityEngine;

public static class Scenes
{
	public const string Title = "TitleScene", Main = "TestSceneLandscape";

	/// <summary>Map pins in order, with the mission ids of src/Resources/InputFiles/Missions.csv.</summary>
	static readonly string[] missionPins = { "M1", "M2" };

	static bool registered;

	public static void Register()
	{
		if(registered)
			return;
		registered = true;
		// The scene table.
		Host.ListSize("PartyView.members", 5);
		Host.ListSize("PartyView.skillButtons", 5);
		Host.ListSize("PartyView.partyButtons", 5);
		Host.ListSize("PartyView.partyButtonLabels", 5);
		Host.ListSize("MonsterView.monsters", 5);
		Host.ListSize("ScrollableMap.pins", missionPins.Length);
		Host.ListSize("AchievementEntry.goalIcons", 3);
		Host.ListSize("HeroProfilePanel.equipButtons", 3);
		Host.ListSize("Tooltip.labels", 3);
		Host.ListSize("BuyGoldPanel.buyButtons", 4);
		Host.ListSize("BuyGoldPanel.countLabels", 4);
		Host.ListSize("BuyGoldPanel.goldLabels", 4);
		Host.ListSize("RewardsPanel.heroes", 5);
		Host.Configure<GameManager>(gm => gm.lansdscape = true);
		// Each "Add" label is its party button's own: hiding the button hides the label.
		Host.Configure<PartyView>(v =>
		{
			for(int i = 0; i < v.partyButtons.Count; i++)
				v.partyButtonLabels[i].transform.parent = v.partyButtons[i].transform;
		});
		// Each item action pane holds its own labels and buttons: hiding the pane hides them.
		Host.Configure<ItemPanel>(p =>
		{
			void Under(GameObject pane, params Component[] parts) { foreach(var c in parts) c.transform.parent = pane.transform; }
			Under(p.expandPane, p.expandNameLabel, p.expandDescLabel, p.expandButton.transform);
			Under(p.conPane, p.conUseButton.transform, p.conBreakButton.transform, p.conIcon, p.conNameLabel, p.conDescLabel);
			Under(p.artPane, p.artUpgradeButton.transform, p.artBreakButton.transform, p.artIcon, p.artNameLabel, p.artDescLabel);
			Under(p.equipPane, p.equipNameLabel, p.equipDescLabel);
		});
		// The level-up row template sits in the table that its clones join and RefreshEntries walks.
		Host.Configure<LevelUpPanel>(p => p.entries[0].transform.parent = p.heroTable.transform);
		PoolManager.onPrefabCreated = (pool, prefab) =>
		{
			if(pool != "Effects")
				return;
			var handler = prefab.AddComponent<SpineAnimHandler>();
			handler.poolName = pool;
			handler.animationName = "animation";
		};

		Host.RegisterScene(Title, () =>
		{
			new GameObject { name = "Main Camera" }.AddComponent<Camera>();
			Host.Placeholder("Title").AddComponent<TitleScene>();
		});
		Host.RegisterScene(Main, () =>
		{
			new GameObject { name = "Main Camera" }.AddComponent<Camera>();
			new GameObject { name = "SpineUICamera" }.AddComponent<Camera>();
			var ui = Host.Placeholder("UI Root");
			var uiCamera = Host.Placeholder("Camera", ui.transform);
			uiCamera.AddComponent<Camera>();
			uiCamera.AddComponent<UICamera>();
			var vm = Host.Placeholder("GameManager").AddComponent<GameManager>().viewManager;
			Host.backdrop = vm.tapArea.gameObject;
			vm.warningPane.gameObject.SetActive(false);	// shown as the boss nears
			var map = vm.map;
			for(int i = 0; i < missionPins.Length; i++)
			{
				map.pins[i].missionId = missionPins[i];
				map.pins[i].name = "Pin " + missionPins[i];
			}
			Host.Placeholder("EnergyBar", ui.transform).AddComponent<EnergyBar>();
		});
	}

	/// <summary>Loads the title scene and runs frames until the main scene has started.</summary>
	public static void Start()
	{
		Register();
		Host.LoadScene(Title);
		for(int i = 0; i < 600 && (GameManager.FindObjectOfType<GameManager>() == null || !GameManager.Instance.started); i++)
			Host.Frame();
		Host.Run(1);
	}
}
