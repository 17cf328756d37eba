using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class PartyView : MonoBehaviour {
	public const string PARTY_MEMBER_PREFAB = "Prefabs/PartyMembers/";
	public List<HeroSprite> members;				// A copy of the spine heroes
	public HeroSprite playerSprite;					// Player's character
	[HideInInspector]
	public int memCount;							// Current party size
	public List<SkillButton> skillButtons;			// Skill buttons for active skills
	public List<PlayerSkill> activeSkills;
	private int skillCount;							// Current active skill count
	public List<GameObject> partyButtons;			// The invisible boxcolliders for adding party members
	public List<UILabel> partyButtonLabels;			// Add labels for party buttons
	public UISlider staminaProgress;				// Current amount of stamina
	public UILabel expValue;						// Current EXP value
	public UISprite expIcon;
	public UILabel tapValue;						// Amount of tap damage per second
	public UISprite tapIcon;
	public UILabel battleValue;						// Amount of total damage per second
	public UISprite battleIcon;
	public UILabel goldValue;						// Amount of players gold
	public UISprite goldIcon;
	public UIWidget activeSkillPane;				// Where spells will be shown
	public UILabel iapSkillLabel;					// The label showing the active IAP skill
	public UISprite lootIcon;						// Icon showing above loot button
	public UILabel lootLabel;						// Label that shows how many loot have the player obtained
	public Camera battleBgCamera;
	private GameManager gm;							// For not calling the singleton from each skill button
	private float actualExp;


	void Awake() {
		Refresh();
		InitPlayerSprite();
		gm = Singleton<GameManager>.Instance;
		for(int i = 0; i < members.Count; i++)
			members[i].index = i;
	}
	
	void Start() {
		RefreshExp();
		// If there is a current mission do not show add buttons
		if(gm.currentMission == null)
			InitPartyButtons();
		// Update the IAP skill label
		UpdateIAPSkill();
	}

	// For cooldown diplay
	void Update() {
		// Only the first skillCount buttons are refreshed; skill i is paired with party member i,
		// so the party manager needs at least skillCount members.
		for(int i = 0; i < skillCount; i++) {
			if(activeSkills[i].timer == null){
				skillButtons[i].SetSkillName(Singleton<StringsFactory>.Instance.GetString(activeSkills[i].name + "_NAME"));
				skillButtons[i].SetSkillFill(0f);
				skillButtons[i].SetCooldownFill(0f);
				PartyMember m = Singleton<GameManager>.Instance.partyManager.members[i];
				// A ready skill can be pressed only during battle, if it has not already run and
				// its member is alive.
				if(GameManager.battleMode && !activeSkills[i].executed && m.hp > 0f)
					skillButtons[i].SetEnabled(true);
				else
					skillButtons[i].SetEnabled(false);
				skillButtons[i].SetText("");
			} else {
				skillButtons[i].SetEnabled(false);
				// In effect mode the skill fill drains while the effect lasts; otherwise the
				// cooldown fill drains until the skill is ready again.
				if(activeSkills[i].effectMode)
					skillButtons[i].SetSkillFill(1f - activeSkills[i].timer.GetPercentage());
				else
					skillButtons[i].SetCooldownFill(1f - activeSkills[i].timer.GetPercentage());
				skillButtons[i].SetEnabled(false);
				// The remaining time is truncated, so 4.9 seconds shows as "4 s".
				skillButtons[i].SetText(((int)activeSkills[i].timer.GetRemainingTime()).ToString() + " s");
			}
		}
	}

	public void InitPlayerSprite() {
		string skelName = string.Empty;
		skelName = "AvataressSkeleton";
		playerSprite.spineAnim.skeletonDataAsset = Resources.Load("SkeletonData/" + skelName) as SkeletonDataAsset;
		playerSprite.spineAnim.Reset();
		playerSprite.RefreshCollider();
		playerSprite.AddAnimEvent();
		playerSprite.origSkinName = playerSprite.spineAnim.initialSkinName;
		playerSprite.origSpineAnim = playerSprite.spineAnim.skeletonDataAsset.name;
	}

	public void InitPartyButtons() {
		for(int i = 0; i < partyButtons.Count; i++) {			// Initialize party buttons
			NGUITools.SetActiveSelf(partyButtons[i], true);
			UIEventListener onPartyButton = UIEventListener.Get(partyButtons[i]);
			if(onPartyButton) {
				onPartyButton.onPress = (go, state) => {
					// Only the release opens the grid panel, so holding a button down does
					// nothing.
					if(state)
						return;	// OnPress
					else 		// OnRelease
						Singleton<GameManager>.Instance.viewManager.ShowGridPanel();
				};
			}
		}
		for(int i = 0; i < partyButtonLabels.Count; i++)
			partyButtonLabels[i].text = Singleton<StringsFactory>.Instance.GetString("UI_ADD");
	}

	public IEnumerator UpdatePartyButtonPos() {
		// The short wait lets the member sprites settle into position before they are read.
		yield return new WaitForSeconds(0.15f);
		UICamera uiCamera = FindObjectOfType<UICamera>();
		// The buttons and members are paired by index, so members needs at least as many entries
		// as partyButtons.
		for(int i = 0; i < partyButtons.Count;) {
			// Translate uni memb pos to nguiPos
			Vector3 screenPos = Camera.main.WorldToScreenPoint(members[i].transform.position);
			Vector3 worldPos = uiCamera.cachedCamera.ScreenToWorldPoint(screenPos);
			worldPos.z = partyButtons[i].transform.position.z;
			partyButtons[i].transform.position = worldPos;
			i++;
		}
		yield return null;
	}

	// Refreshes EXP view
	public void RefreshExp(float exp = 0f) {
		// Zero means reload from the player manager rather than add nothing, so calling this with
		// no argument resets the shown value to boostExp.
		if(exp == 0f)
			actualExp = Singleton<GameManager>.Instance.playerManager.boostExp;
		else
			actualExp += exp;
		expValue.text = MathUtil.GetNumericString(actualExp);
	}

	// Refreshes Energy view
	public void RefreshEnergy() {
		gm.viewManager.energyText.text = "x" + ((int)gm.playerManager.GetResourceCount("Energy")).ToString();
	}

	// Clears member views and active skills
	public void Refresh() {
		ClearMembers();
		ClearSkills();
		// The list will be filled later by quest system
		if(activeSkills == null)
			activeSkills = new List<PlayerSkill>();
		else
			activeSkills.Clear();
	}

	// Adds a new member to the stack and refreshes its values
	public void AddMember(PartyMember member) {
		// Add skeleton and initialize
		SkeletonDataAsset sk = Singleton<PartyFactory>.Instance.GetSkeleton(member.spineAnim);		// To avoid copies
		// memCount is the next free slot; a sixth member would go past the five slots, so callers
		// check IsFull first.
		members[memCount].spineAnim.skeletonDataAsset = sk;
		members[memCount].origSpineAnim = member.spineAnim;
		members[memCount].origSkinName = member.skin;
		// The member's skin is used if the skeleton has it, then "player", then "default".
		if(sk.GetSkeletonData(true).FindSkin(member.skin) != null)
			members[memCount].spineAnim.initialSkinName = member.skin;
		else if(sk.GetSkeletonData(true).FindSkin("player") != null)
			members[memCount].spineAnim.initialSkinName = "player";
		else
			members[memCount].spineAnim.initialSkinName = "default";
		members[memCount].spineAnim.skeleton.SetColor(Color.white);
		members[memCount].RefreshCollider();
		members[memCount].spineAnim.Reset();
		members[memCount].AddAnimEvent();

		// Adjust activity
		members[memCount].gameObject.SetActive(true);
		if(member.hp > 0f) {
			if(GameManager.battleMode)
				members[memCount].spineAnim.state.SetAnimation(0, "idle", true);
			else
				members[memCount].spineAnim.state.SetAnimation(0, "walk", true);
			// Living members loop idle in battle and walk outside it; dead ones keep their death
			// timer instead.
			members[memCount].MarkAsActive();
		} else {
			members[memCount].MarkAsInactive();
			members[memCount].deathTimer = member.deathTimer;
		}

		// Refresh lifebar
		members[memCount].lifebar.SetValue(member.hp / member.maxHp, "Damage", true);

		// Hide party buttons
		NGUITools.SetActiveSelf(partyButtons[memCount], false);

		// Update member view ref data
		member.viewReference = memCount;

		memCount++;
	}

	// Sets all members to disabled and resets count
	public void ClearMembers() {
		foreach(HeroSprite hs in members) {
			hs.RemoveAnimEvent();
			hs.gameObject.SetActive(false);
		}
		memCount = 0;
	}

	// Adds an active skill to the panel and multitask
	public void AddSkill(PlayerSkill skill) {
		activeSkills.Add(skill);
		NGUITools.SetActiveSelf(skillButtons[skillCount].gameObject, true);
		skillButtons[skillCount].SetSprite(skill.spriteName, "default buff");
		skillButtons[skillCount].SetText("");
		// The index is copied so each press handler keeps its own button slot instead of the
		// counter's final value.
		int cnt = skillCount;
		skillButtons[cnt].SetPressEvent(delegate() {
			AnimateSkill(skill, cnt);
		});
		skillCount++;
	}

	/// <summary>
	/// The game is paused while the cut-in plays and resumes in the settle callback; the skill runs
	/// only if a mission is still in progress by then.
	/// </summary>
	public void AnimateSkill(PlayerSkill skill, int index) {
		// Disable panel
		NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, false);
		gm.Pause();
		GameObject prefab = Resources.Load("Prefabs/GUI/SkillAnimPanel") as GameObject;
		GameObject go = gm.viewManager.AddPanel(prefab, true, true);
		SkillAnimPanel panel = go.GetComponent<SkillAnimPanel>();
		PartyMember memb = gm.partyManager.members[index];
		// Resuming, re-enabling the right popup panel and running the skill all wait until the
		// cut-in panel calls this.
		VoidDelegate settle = delegate{
			gm.Resume();
			skillButtons[index].SetEnabled(false);
			if(gm.currentMission != null && !gm.currentMission.IsComplete()) {
				skill.Execute();
				skill.AddCharEffect();
			}
			NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, true);
		};
		panel.AnimRoutine(memb.spineAnim, memb.skin, skill.name, settle);
	}

	// Disables all skills
	public void ClearSkills() {
		for(int i = 0; i < skillButtons.Count; i++) {
			skillButtons[i].SetEnabled(true);
			skillButtons[i].SetSkillFill(0f);
			skillButtons[i].SetCooldownFill(0f);
			NGUITools.SetActiveSelf(skillButtons[i].gameObject, false);
		}
		skillCount = 0;
	}

	// Shows the party card
	public void Show() {
		// To be called from ViewManager
		gameObject.SetActive(true);
		for(int i = 0; i < skillButtons.Count;i++) {
			NGUITools.SetActiveSelf(skillButtons[i].gameObject, true);
			// partyButtons is indexed with the skill button count here, so it must be at least as
			// long as skillButtons.
			NGUITools.SetActiveSelf(partyButtons[i].gameObject, true);
		}
	}

	// Hides the party card
	public void Hide() {
		// To be called from ViewManager
		gameObject.SetActive(false);
		for(int i = 0; i < skillButtons.Count;i++) {
			NGUITools.SetActiveSelf(skillButtons[i].gameObject, false);
			NGUITools.SetActiveSelf(partyButtons[i].gameObject, false);
		}
	}

	// To be called from tutorial
	public void DisableSkillButtons() {
		for(int i = 0; i < skillButtons.Count;i++)
			skillButtons[i].SetEnabled(false);
	}

	public void EnableSkillButtons() {
		for(int i = 0; i < skillCount;i++) {
			// Buttons are turned back on only for skills that are off cooldown and not yet used,
			// matching the rule in Update.
			if(activeSkills[i].timer == null && !activeSkills[i].executed)
				skillButtons[i].SetEnabled(true);
		}
	}

	public void HideSkillButtons() {
		for(int i = 0; i < skillButtons.Count;i++)
			NGUITools.SetActiveSelf(skillButtons[i].gameObject, false);
	}

	public void ShowSkillButtons() {
		for(int i = 0; i < skillButtons.Count;i++)
			NGUITools.SetActiveSelf(skillButtons[i].gameObject, true);
	}

	// Updates sliders value
	public void UpdateStamina(float percentage) {
		staminaProgress.value = percentage;
	}

	// Changes party's current Tap and Battle damage per second
	public void RefreshPartyStats() {
		float tap = (gm.playerManager.TapDamage + gm.partyManager.GetTapDamage()) * gm.playerManager.tapMultiplier;
		tapValue.text = MathUtil.GetNumericString(tap);

		float damage = 0f;
		foreach(PartyMember m in gm.partyManager.members)
			damage += m.GetCurrentDPS();
		battleValue.text = MathUtil.GetNumericString(damage);

		goldValue.text = ((int)gm.playerManager.GetResourceCount("Gold")).ToString();
	}

	// Is the party full with 5 members ?
	public bool IsFull() {
		// The party holds at most five members.
		return memCount == 5;
	}

	// Hides battle and exp data
	public void HideNumericStats() {
		NGUITools.SetActive(battleValue.gameObject, false);
		NGUITools.SetActive(expValue.gameObject, false);
		NGUITools.SetActive(battleIcon.gameObject, false);
		NGUITools.SetActive(expIcon.gameObject, false);		
	}

	// Shows exp data
	public void ShowNumericStats() {
		NGUITools.SetActive(expValue.gameObject, true);
		NGUITools.SetActive(expIcon.gameObject, true);		
	}

	// Updates the IAP skill label to the current values
	public void UpdateIAPSkill() {
		if(gm.playerManager.iapSkill == null) {
			NGUITools.SetActiveSelf(iapSkillLabel.gameObject, false);
			gm.viewManager.blessingButton.GetComponent<UIButton>().isEnabled = true;
		} else {
			IAPSkill skill = gm.playerManager.iapSkill;
			iapSkillLabel.text = Singleton<StringsFactory>.Instance.GetString(skill.name + "_NAME") + " (" + skill.levelNum + ")";
			NGUITools.SetActiveSelf(iapSkillLabel.gameObject, true);
		}
	}

	public void PlayGroupAnim(int track, string name, bool loop) {
		playerSprite.spineAnim.state.SetAnimation(track, name, loop);
		// Members always use track 0, whatever track the player sprite uses.
		foreach(HeroSprite hs in members)
			hs.spineAnim.state.SetAnimation(0, name, loop);
	}

	public void ClearGroupAnim(int track) {
		playerSprite.spineAnim.state.ClearTrack(track);
		// Members play group animations on track 0, so that is the track cleared.
		foreach(HeroSprite hs in members)
			hs.spineAnim.state.ClearTrack(0);
	}

	public HeroSprite GetLeastHpMember() {
		// Returns null when the party is empty or every lifebar reads zero.
		if(Singleton<GameManager>.Instance.partyManager.members.Count == 0)
			return null;
		int index = -1;
		float val = 0f;
		// Check for man with least health
		for(int i = 0; i < memCount; i++)	{
			// Lifebar values run from 0 to 1; zero marks a dead member and is skipped, and also
			// serves as the "nothing found yet" marker.
			float cur = members[i].lifebar.slider.value;
			if(cur > 0f) {
				if(val == 0f || cur < val) {
					val = cur;
					index = i;
				}
			}
		}
		if(index == -1)
			return null;
		return members[index];
	}

	public void PlayLootAnim(Vector3 sourcePos, int tier, int encounter) {
		UICamera uiCamera = FindObjectOfType<UICamera>();
		Vector3 screenPos = Camera.main.WorldToScreenPoint(sourcePos);
		Vector3 origin = uiCamera.cachedCamera.ScreenToWorldPoint(screenPos);
		GameObject chestObj = NGUITools.AddChild(gm.viewManager.mainPanel.gameObject, lootIcon.gameObject);
		chestObj.transform.position = origin;
		// Assure actual value
		int prevValue = int.Parse(lootLabel.text.Replace("x", string.Empty));
		// The loot is recorded in the party manager before the icon starts moving, so the reward
		// counts even if the animation is cut short.
		KeyValuePair<string, float> reward = gm.currentMission.GetRandomLoot();
		LootData ld = new LootData();
		ld.name = reward.Key;
		ld.count = reward.Value;
		ld.tier = tier;
		ld.encounter = encounter;
		InventoryItem item = Singleton<ItemFactory>.Instance.GetItem(reward.Key);
		if(item == null)
			ld.spriteName = Singleton<IconSpriteManager>.Instance.GetSprite(reward.Key);
		else
			ld.spriteName = item.spriteName;
		Singleton<GameManager>.Instance.partyManager.loots.Add(new KeyValuePair<string, LootData>(reward.Key, ld));

		// Animation
		float animTime = 0.55f;
		Vector3 firstPos = new Vector3(-0.4f, 0.26f, 0f);
		Vector3 secPos = new Vector3(-0.6f, 0.06f, 0f);
		// The target is a fixed fraction of the UI camera's screen: with a 1750 x 1300 pixel view
		// it lands at (1000, 400).
		Vector3 final = uiCamera.cachedCamera.ScreenToWorldPoint(new Vector3(uiCamera.cachedCamera.pixelWidth / 1.75f, uiCamera.cachedCamera.pixelHeight / 3.25f, 0f));
		Vector3[] path = new Vector3[3];
		path[0] = chestObj.transform.position;
		// The middle point sits 0.45 units above the midpoint between start and target, which
		// makes the Catmull-Rom path arc upward on its way to the target.
		path[1] = (chestObj.transform.position + final) / 2f + new Vector3(0f, 0.45f, 0f);
		path[2] = final;
		chestObj.transform.DOPath(path, animTime, PathType.CatmullRom, PathMode.Ignore, 10, null).SetEase(Ease.OutSine).OnStart(delegate() {
			chestObj.transform.DOScale(chestObj.transform.localScale + new Vector3(1f, 1f, 0f), animTime * 0.5f).SetEase(Ease.InQuad);
		}).OnComplete(delegate() {
			// The path array is reused here for the small drift after the arc, a quarter of
			// firstPos and secPos away from where the icon stopped.
			path[0] = chestObj.transform.position;
			path[1] = chestObj.transform.position + new Vector3(firstPos.x * 0.25f, firstPos.y * 0.25f, 0f);
			path[2] = chestObj.transform.position + new Vector3(secPos.x * 0.25f, secPos.y * 0.25f, 0f);
			chestObj.transform.DOPath(path, animTime*0.6f, PathType.CatmullRom, PathMode.Ignore, 10, null).SetEase(Ease.OutSine).OnComplete(delegate() {
				chestObj.transform.DOMove(lootIcon.transform.position, 0.75f).OnStart(delegate() {
					// This shrink undoes the +1 scale added when the first arc started, so the
					// icon returns to its prefab size as it reaches the loot icon.
					chestObj.transform.DOScale(chestObj.transform.localScale - new Vector3(1f, 1f, 0f), animTime*0.6f).SetEase(Ease.InQuad);
				}).OnComplete(delegate() {
					// The count falls back to prevValue + 1 and is replaced by the size of the
					// loot list whenever the label still reads at least prevValue, so the label
					// ends up matching the recorded loots even when several icons fly at once.
					int value = prevValue + 1;
					if(int.Parse(lootLabel.text.Replace("x", string.Empty) ) >= prevValue)
						value = gm.partyManager.loots.Count;
					lootLabel.text = "x" + value;
					NGUITools.Destroy(chestObj);
				});
			});
		});
	}
}
