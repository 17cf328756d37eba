/*
 * Presents the end-of-mission rewards: a chest animation, mission rewards and then loot appearing
 * one entry every half second, and an Exp animation for each listed hero when the rewards include
 * Exp. Init reads its inputs from a Hashtable and fills the rewards first; the loot is then
 * granted and listed, and the shared entry counter carries from one stage to the next. Confirming
 * removes the panel and either opens the level-up panel, passing postRoutine through, or calls
 * postRoutine directly.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;
using UnityEngine;

public class RewardsPanel: MonoBehaviour
{
	public 	UIGrid 		grid;
	public  UIWidget	rewardEntry;
	public	UILabel		titleLabel;
	public UISprite 	WindowBG;
	public 	GameObject	confirmButton;
	public 	UIGrid 		heroGrid;
	public List<HeroRewardEntry>	heroes;
	public 	UILabel 	lootLabel;
	public	UILabel		emptyLabel;
	
	public	Dictionary<string, float>	rewards;
	public 	List<KeyValuePair<string, LootData>>		loots;
	private	VoidDelegate				postRoutine;
	private GameManager gm;
	private List<PartyMember>	members;

	private void Start()
	{
		NGUITools.SetActiveSelf(WindowBG.gameObject, true);
	}

	/// <summary>
	/// Requires "title", "members" and "loots" in ht with the cast types; "postRoutine" and
	/// "rewards" are optional and stay null when absent.
	/// </summary>
	public void Init(Hashtable ht)
	{
		NGUITools.SetActiveSelf(grid.gameObject, false);
		gm = GameManager.Instance;
		titleLabel.text = (string)ht["title"];
		members = (List<PartyMember>)ht["members"];
		gm.viewManager.wallpaper.SetActive(true);
		if(ht.ContainsKey("postRoutine"))
			postRoutine = (VoidDelegate)ht["postRoutine"];
		if(ht.ContainsKey("rewards"))
			rewards = (Dictionary<string, float>)ht["rewards"];
		loots = (List<KeyValuePair<string, LootData>>)ht["loots"];
		lootLabel.text = loots.Count.ToString();

		float duration = chest.Skeleton.Data.FindAnimation("opening").Duration;
		// The opening clip is queued on track 0 after a 0.25 s delay, and the open clip after the
		// opening clip's length plus the same delay.
		chest.state.AddAnimation(0, "opening", false, 0.25f);
		chest.state.AddAnimation(0, "open", false, duration + 0.25f);
		InitConfirmButton();
		PopulateRewards();
		PopulateHeroEntries();
		var resurrect = Object.FindObjectOfType<ResurrectPanel>();
		if(resurrect != null)
			resurrect.Close();
		// Hidden after the revive prompt's Close, which shows it again.
        NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, false);
	}

	public SkeletonAnimation chest;
	
	public void PopulateRewards()
	{
		int count = 0;
		if(rewards == null || rewards.Count == 0)
		{
			PopulateLootEntries(count);
			return;
		}
		List<KeyValuePair<string, LootData>> missionRewards = new List<KeyValuePair<string, LootData>>();

		foreach(KeyValuePair<string, float> pair in rewards)
		{
			// The default name and sprite come from the strings and icon tables, and a known
			// inventory item overrides both.
			string description = StringsFactory.Instance.GetString(pair.Key + "_NAME");
			string sprite = IconSpriteManager.Instance.GetSprite(pair.Key);

			InventoryItem item = ItemFactory.Instance.GetItem(pair.Key);
			if(item != null)
			{
				description = item.name;
				sprite = item.spriteName;
			}

			LootData lootData = new LootData();
			lootData.name = description;
			lootData.count = pair.Value;
			lootData.spriteName = sprite;
			missionRewards.Add(new KeyValuePair<string, LootData>(sprite, lootData));
		}
		int loots = missionRewards.Count;
		// Tweens a throwaway int for 0.5 s per loop, looped once per reward, so each step
		// completion moves the head of missionRewards into one entry; OnComplete then passes the
		// running count on to the loot stage.
		DOTween.To(()=> loots, l => loots = l, loots - 1, 0.5f).SetLoops(missionRewards.Count).OnStepComplete(delegate(){
				if(grid == null)
					return;

			
				NGUITools.SetActiveSelf(grid.gameObject, true);
				KeyValuePair<string, LootData> lootPair = missionRewards[0];
				string reward = lootPair.Value.count.ToString() + "x " + lootPair.Value.name;
				CreateRewardEntry(lootPair.Value.spriteName, reward, count);
				missionRewards.RemoveAt(0);
				grid.Reposition();
                count++;
		}).OnComplete(delegate() {
			PopulateLootEntries(count);
		});
	}

	public void PopulateLootEntries(int count)
	{
		if(this.loots == null)
			return;

		List<LootData> lootList = new List<LootData>();

		// Every loot is granted to the player before any entry appears, and this.loots is cleared
		// afterwards, so a later call finds nothing to grant.
		foreach(KeyValuePair<string, LootData> pair in this.loots)
		{
			GiveLoot(pair.Value);
			lootList.Add(pair.Value);
		}
		this.loots.Clear();
		if(lootList.Count == 0)
			return;
		int loots = lootList.Count;
		DOTween.To(()=> loots, l => loots = l, loots - 1, 0.5f).SetLoops(lootList.Count).OnStepComplete(delegate(){
				if(grid == null)
					return;


				NGUITools.SetActiveSelf(grid.gameObject, true);
				string sprite = lootList[0].spriteName;
				string lootDesc = lootList[0].count.ToString() + "x " + StringsFactory.Instance.GetString(lootList[0].name + "_NAME");
				CreateRewardEntry(sprite, lootDesc, count);
				lootList.RemoveAt(0);
               	grid.Reposition();
              	lootLabel.text = lootList.Count.ToString();
               	count++;
		});
	}

	public void GiveLoot(LootData data)
	{
		InventoryItem item = ItemFactory.Instance.GetItem(data.name);
		// Names the item factory does not know are added as resources with the loot's count. Items
		// are added once per unit of count, and artifacts first take the loot's tier and
		// encounter.
		if(item == null)
		{
			gm.playerManager.AddResource(data.name, data.count);
		}
		else if(item is Artifact)
		{
			Artifact artifact = (Artifact)item;
			artifact.tier = data.tier;
			artifact.encounter = data.encounter;
			for(var j = 0; j < data.count; j++)
			{
				gm.playerManager.AddItem(artifact);
			}
		}
		else
		{
			for(var j = 0; j < data.count; j++)
			{
				gm.playerManager.AddItem(item);
			}
		}
	}

	public void CreateRewardEntry(string spriteName, string value, int count)
	{
		UIWidget reward = rewardEntry;
		// Count 0 fills the template entry itself and later counts clone it; with 2 rewards and 3
		// loots the rewards use counts 0 and 1, so all three loot entries are clones.
		if(count > 0)
		{
			GameObject rewardObject = NGUITools.AddChild(grid.gameObject, rewardEntry.gameObject);
			reward = rewardObject.GetComponent<UIWidget>();
		}
		// Any previous icon is destroyed before a new one is added at a fixed offset on the left.
		Transform icon = reward.transform.Find("Icon");
		if(icon != null)
		{
			NGUITools.Destroy(icon.gameObject);
		}
		GameObject iconObject = ItemFactory.Instance.AddIcon(spriteName, reward.gameObject, 0.3f, 0.3f); 
		iconObject.name = "Icon";
		iconObject.transform.localPosition = new Vector3(-80f, 0f, 0f);
		UILabel label = reward.transform.GetComponentInChildren<UILabel>();
		label.text = value;
	}

	public void	End()
	{
		if(gm.lansdscape)
			gm.viewManager.EmptyLeftPane();
		NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, true);
		gm.viewManager.RemovePanel(gameObject);
		// The level-up panel takes over postRoutine and runs it when its OK button is pressed, and
		// levelChanged is reset so that panel shows only once.
		if(gm.playerManager.levelChanged)
		{
			GameObject panelObject = Resources.Load("Prefabs/GUI/PlayerLevelPanel") as GameObject;
			GameObject panel = gm.viewManager.AddPanel(panelObject, false, false);
			PlayerLevelPanel levelPanel = panel.GetComponent<PlayerLevelPanel>();
			levelPanel.Init(postRoutine);
			gm.playerManager.levelChanged = false;
		}
		else if(postRoutine != null)
			postRoutine();
	}

	public	void	InitConfirmButton()
	{
		UILabel label = confirmButton.GetComponentInChildren<UILabel>();
		label.text = StringsFactory.Instance.GetString("UI_OK");
		UIEventListener confirmButtonListener = UIEventListener.Get(confirmButton);
		if(confirmButtonListener)
		{
			confirmButtonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				End();
			};
		}
	}

	public void	PopulateHeroEntries()
	{
		int count = 0;
		// Assumes the members fit in the heroes slots; the unused slots are hidden below.
		for(var i = 0; i < members.Count; i++)
		{
			NGUITools.SetActiveSelf(heroes[i].gameObject, true);
			heroes[i].Init(members[i]);
			count++;
		}
		if(count == 0)
		{
			NGUITools.SetActiveSelf(heroGrid.gameObject, false);
			emptyLabel.text = StringsFactory.Instance.GetString("MSG_NO_MEMBERS");
		}
		else
		{
			NGUITools.SetActiveSelf(emptyLabel.gameObject, false);
		}
		heroGrid.Reposition();

		for(var i = 0; i < count; i++)
		{
			// Each shown hero animates the same Exp reward, and only when rewards contains that
			// key.
			if(rewards != null && rewards.ContainsKey("Exp"))
				heroes[i].Animate(rewards["Exp"], null);
		}

		for(var i = count; i < heroes.Count; i++)
		{
			NGUITools.SetActiveSelf(heroes[i].gameObject, false);
		}
	}
}
