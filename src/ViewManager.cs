using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The interface of the main scene: the panel stack under mainPanel, the three landscape panes,
/// the battle and mission views, and the buttons that open the menu panels.
/// </summary>
public class ViewManager : MonoBehaviour {
	public PartyView partyView;
	public MonsterView monsterView;
	public PopupPanel rightPopupPanel;
	public LoopingBanner warningPane;
	public LocationBar locationBar;
	public TapArea tapArea;
	public ScrollableMap map;						// The mission map; the scene's own must be set here
	public GameObject mainPanel;					// Interface root the panels are added under
	public GameObject wallpaper;					// Backdrop shown outside battle
	public GameObject clock;						// Shown while a held tap speeds time up
	public UISprite overlay;						// Black cover flashed over stage changes
	public UILabel energyText;
	public Transform powerFX;
	public Camera mainCam;
	public Transform leftPane;						// Where PlaceLeft/Mid/Right put a window
	public Transform midPane;
	public Transform rightPane;
	public GameObject partyButton;
	public GameObject levelUpButton;
	public GameObject summonButton;
	public GameObject summonButton2;				// Calls heroes from the hero grid
	public GameObject blessingButton;
	public GameObject itemButton;
	public GameObject achievementsButton;
	public GameObject artifactsButton;
	public GameObject facebookButton;

	/// <summary>
	/// The same flag as Constants.GUI_MODE: while set, taps do not reach the battle.
	/// </summary>
	public static bool GUI_INPUT_MODE {
		get { return Constants.GUI_MODE; }
		set { Constants.GUI_MODE = value; }
	}

	private List<GameObject> panels = new List<GameObject>();
	private List<GameObject> modalPanels = new List<GameObject>();
	private GameObject coveringPanel;				// The panel that hid the others
	private Transform[] placed = new Transform[3];	// Window in each pane, by UISide

	void Start() {
		Wire(partyButton, ShowHeroPanel);
		Wire(levelUpButton, delegate { ShowPanel("LevelUpPanel"); });
		Wire(summonButton, ShowSummonPanel);
		Wire(summonButton2, ShowGridPanel);
		Wire(blessingButton, ShowIAPSkillPanel);
		Wire(itemButton, ShowItemPanel);
		Wire(achievementsButton, delegate { ShowPanel("AchievementsPanel"); });
		Wire(artifactsButton, delegate { ShowPanel("ArtifactsPanel"); });
		Wire(facebookButton, delegate { ShowPanel("FbConnectPanel"); });
		Init();
	}

	void Wire(GameObject button, VoidDelegate open) {
		UIEventListener.Get(button).onClick = delegate(GameObject go) { open(); };
	}

	/// <summary>
	/// Shows the loaded data again, e.g. after a save was downloaded; the map comes back unless a
	/// mission runs.
	/// </summary>
	public void Init() {
		partyView.RefreshExp();
		partyView.RefreshEnergy();
		partyView.UpdateIAPSkill();
		map.UpdatePins();
		if(Singleton<GameManager>.Instance.currentMission == null)
			ShowMissionView();
	}

	#region Panels
	/// <summary>
	/// Adds an instance of the prefab under mainPanel. hideOthers hides the open panels until this
	/// one is removed; modal keeps taps from the battle while it is open.
	/// </summary>
	public GameObject AddPanel(GameObject prefab, bool hideOthers = false, bool modal = false) {
		GameObject panel = NGUITools.AddChild(mainPanel, prefab);
		if(hideOthers) {
			SetPanelsActive(false);
			coveringPanel = panel;
		}
		if(modal) {
			modalPanels.Add(panel);
			NotifyModal(true);
		}
		panels.Add(panel);
		return panel;
	}

	public void RemovePanel(GameObject panel) {
		panels.Remove(panel);
		if(modalPanels.Remove(panel))
			NotifyModal(modalPanels.Count > 0);
		if(panel == coveringPanel) {
			coveringPanel = null;
			SetPanelsActive(true);
		}
		NGUITools.Destroy(panel);
	}

	public void RemovePanels() {
		foreach(GameObject panel in panels.ToArray())
			RemovePanel(panel);
	}

	void SetPanelsActive(bool active) {
		// Panels destroyed without RemovePanel are skipped.
		foreach(GameObject panel in panels)
			if(panel != null)
				NGUITools.SetActiveSelf(panel, active);
	}

	GameObject ShowPanel(string panelClass) {
		return AddPanel(Resources.Load("Prefabs/GUI/" + panelClass) as GameObject);
	}

	/// <summary>
	/// Keeps taps from the battle while a modal window is open.
	/// </summary>
	public void NotifyModal(bool modal) {
		GUI_INPUT_MODE = modal;
	}

	/// <summary>
	/// Raises the widgets of target by one amount, so that target sits depthOffset above reference.
	/// </summary>
	public static void BringToFront(GameObject target, GameObject reference, int depthOffset) {
		int shift = reference.GetComponent<UIWidget>().depth + depthOffset - target.GetComponent<UIWidget>().depth;
		foreach(UIWidget widget in target.GetComponentsInChildren<UIWidget>())
			widget.depth += shift;
	}
	#endregion

	#region Landscape panes
	public void PlaceLeft(Transform t) { Place(UISide.LEFT, leftPane, t); }
	public void PlaceMid(Transform t) { Place(UISide.MID, midPane, t); }
	public void PlaceRight(Transform t) { Place(UISide.RIGHT, rightPane, t); }
	public void EmptyLeftPane() { EmptyPane(UISide.LEFT); }
	public void EmptyMidPane() { EmptyPane(UISide.MID); }
	public void EmptyRightPane() { EmptyPane(UISide.RIGHT); }

	/// <summary>
	/// A pane holds one window: the panel of the window already there is removed first.
	/// </summary>
	void Place(UISide side, Transform pane, Transform window) {
		if(placed[(int)side] != window)
			EmptyPane(side);
		window.position = pane.position;
		placed[(int)side] = window;
	}

	void EmptyPane(UISide side) {
		Transform window = placed[(int)side];
		placed[(int)side] = null;
		if(window == null)
			return;
		// The panel is the window's ancestor right under mainPanel (or its root, once removed).
		while(window.parent != mainPanel.transform && window.parent != null)
			window = window.parent;
		RemovePanel(window.gameObject);
	}
	#endregion

	#region Show panels
	public void ShowGridPanel() { ShowPanel("HeroGridPanel"); }
	public void ShowHeroPanel() { ShowPanel("HeroSelectPanel"); }
	public void ShowItemPanel() { ShowPanel("ItemPanel"); }
	public void ShowSummonPanel() { ShowPanel("SummonPanel").GetComponent<SummonPanel>().InitBuyButton(); }

	public void ShowBuyGoldPanel() {
		ShowPanel("BuyGoldPanel").GetComponent<BuyGoldPanel>().InitCloseButton();
	}

	public void ShowIAPSkillPanel() {
		ShowPanel("GoldSkillPanel").GetComponent<GoldSkillPanel>().InitCloseButton();
	}

	/// <summary>
	/// The game has no option window; closing the Facebook panel leaves the view as it is.
	/// </summary>
	public void ShowOptionWindow() {
	}

	/// <summary>
	/// The map is shown only while no mission runs.
	/// </summary>
	public void ShowMissionsPanel() {
		NGUITools.SetActiveSelf(map.gameObject, Singleton<GameManager>.Instance.currentMission == null);
	}

	public void HideMissionsPanel() {
		NGUITools.SetActiveSelf(map.gameObject, false);
	}

	public void ShowClock() { NGUITools.SetActiveSelf(clock, true); }
	public void HideClock() { NGUITools.SetActiveSelf(clock, false); }
	#endregion

	#region Views
	/// <summary>
	/// With no mission running there is no battle: the map comes back (e.g. after a failed login).
	/// </summary>
	public void ShowBattleView() {
		if(Singleton<GameManager>.Instance.currentMission == null) {
			ShowMissionView();
			return;
		}
		wallpaper.SetActive(false);
		NGUITools.SetActiveSelf(tapArea.gameObject, true);
		HideMissionsPanel();
	}

	/// <summary>
	/// Back to the map with no mission details open; the mission's window in the right pane
	/// (hero grid or level-up list, which have no close button there) goes.
	/// </summary>
	public void ShowMissionView() {
		EmptyRightPane();
		wallpaper.SetActive(true);
		NGUITools.SetActiveSelf(tapArea.gameObject, false);
		NGUITools.SetActiveSelf(map.gameObject, true);
		NGUITools.SetActiveSelf(map.missionPanel.gameObject, false);
	}

	/// <summary>
	/// Fills the party view from the party: every slot can take a hero again, then each member
	/// takes the next slot with its skill.
	/// </summary>
	public void SetupParty() {
		partyView.Refresh();
		partyView.InitPartyButtons();
		foreach(PartyMember member in Singleton<GameManager>.Instance.partyManager.members) {
			partyView.AddMember(member);
			partyView.AddSkill(member.activeSkill);
		}
	}

	/// <summary>
	/// Enemy i of the encounter takes monster slot i; the last encounter of a stage is the boss.
	/// </summary>
	public void SetupMonsters(EnemyGroup encounter) {
		bool boss = Singleton<GameManager>.Instance.currentMission.IsLastEnemy();
		for(int i = 0; i < encounter.enemies.Count; i++) {
			Enemy enemy = encounter.enemies[i];
			MonsterSprite monster = monsterView.monsters[i];
			enemy.viewReference = i;
			monster.index = i;
			monster.spineAnim.skeletonDataAsset = Singleton<EnemyFactory>.Instance.GetSkeleton(enemy.spineAnim);
			monster.spineAnim.initialSkinName = enemy.skin;
			monster.RefreshCollider();
			// Reset builds a fresh skeleton and state, undoing the tint and freeze of a dead one.
			monster.spineAnim.Reset();
			monster.AddAnimEvent();
			monster.ResetPos();
			if(boss) {
				monster.boss = true;
				monster.nameLabel.text = enemy.name;
			}
			monster.gameObject.SetActive(true);
			monster.spineAnim.state.SetAnimation(0, "idle", true);
		}
	}

	public void ClearMonsters() {
		foreach(MonsterSprite monster in monsterView.monsters) {
			monster.RemoveAnimEvent();
			monster.ClearBossStatus();
			monster.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the gold, damage and boost exp the mission has changed.
	/// </summary>
	public void UpdateMissionStats() {
		partyView.RefreshPartyStats();
		partyView.RefreshExp();
	}

	public void FlashOverlay(float duration, VoidDelegate onFlash) {
		FadeOverlay(1f, duration, onFlash);
	}

	public void HideOverlay(float duration, VoidDelegate onHidden) {
		FadeOverlay(0f, duration, onHidden);
	}

	void FadeOverlay(float alpha, float duration, VoidDelegate onDone) {
		DOTween.To(() => overlay.alpha, a => overlay.alpha = a, alpha, duration).OnComplete(delegate {
			if(onDone != null)
				onDone();
		});
	}
	#endregion
}
