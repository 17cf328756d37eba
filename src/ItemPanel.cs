/*
 * Inventory window that shows the player's items in pages of 16 grid buttons, with a detail pane
 * that changes with the item's type. RefreshGrid rebuilds the current page from pm.items, reusing
 * gridButtons[0] as template and cloning the rest. It gives each button a handler that moves the
 * highlight and calls ShowActions, which picks one of four panes by type. Each pane's buttons
 * spend or earn gold and change items, then rebuild the grid and restore the highlight and
 * selection. The fields highlighted, start and end carry grid position and page range between
 * these handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ItemPanel : MonoBehaviour 
{
	private const int GRID_COUNT = 16;

	[Header("Grid Area")]
	public GameObject windowBG;
	public GameObject closeButton;
	public UIGrid grid;
	public GameObject prevButton;
	public GameObject nextButton;
	/// <summary>
	/// Element 0 is the template button and is never destroyed; the rest are clones for the current
	/// page.
	/// </summary>
	public List<GameObject> gridButtons;
	public int selected;
	public UILabel itemCountLabel;
	public GameObject expandPane;
	public GameObject conPane;
	public GameObject artPane;
	public GameObject equipPane;

	[Header("Expand Pane")]
	public UILabel expandNameLabel;
	public UILabel expandDescLabel;
	public GameObject expandButton;

	[Header("Consumable Pane")]
	public GameObject conUseButton;
	public GameObject conBreakButton;
	public UIWidget conIcon;
	public UILabel conNameLabel;
	public UILabel conDescLabel;

	[Header("Artifact Pane")]
	public GameObject artUpgradeButton;
	public GameObject artBreakButton;
	public UIWidget artIcon;
	public UILabel artNameLabel;
	public UILabel artDescLabel;

	[Header("Equipment Pane")]
	public UILabel equipNameLabel;
	public UILabel equipDescLabel;


	private int totalPage;
	private int page;

	private GameManager gm;
	private PlayerManager pm;

	/// <summary>
	/// Position of the highlighted button on the page (0 to 15), not an item index.
	/// </summary>
	private int highlighted;
	/// <summary>
	/// start and end are the item range of the current page, end exclusive; handlers read them
	/// after RefreshGrid to find the last button.
	/// </summary>
	private int start;
	private int end;

	// Use this for initialization
	void Start () 
	{
		gm = GameManager.Instance;
		pm = gm.playerManager;
		page = 0;

		InitPrevButton();
		InitNextButton();
		InitCloseButton();

		RefreshGrid();

		// Starts with the first item of the first page selected.
		SetHighlightColor(0, true);

		ShowActions(0);

		if(gm.lansdscape)
		{
			gm.viewManager.PlaceMid(windowBG.transform);
		}
	}

	public void RefreshGrid()
	{
		ClearEntries();


		NGUITools.SetActiveSelf(gridButtons[0].gameObject, true);
		
		// Ceiling division: 33 items give 2 full pages plus 1, so 3 pages.
		totalPage = pm.items.Count / GRID_COUNT;
		
		if(pm.items.Count % GRID_COUNT > 0)
			totalPage++;
		
		// Clamps after removals: 17 items on page 1, minus one, leave 1 page, so page becomes 0.
		if(page >= totalPage)
		{
			page = totalPage - 1;
		}
		
		start = GRID_COUNT * page;
		end = start + GRID_COUNT;
		
		if(end > pm.items.Count)
		{
			end = pm.items.Count;
		}
		
		// Instantiate grid items and fill
		for(int index=start; index<end; index++)
		{
			// count is the button's position on the page and m_index the item index; both are
			// per-iteration locals, so each handler keeps its own values.
			int count = index-start;

			GameObject current = gridButtons[0];

			if(index > start)
			{
				current = NGUITools.AddChild(grid.gameObject, gridButtons[0].gameObject);
				gridButtons.Add(current);
			}

			// Refresh icon
			Transform iconTransform = current.transform.Find("Icon");
			if (iconTransform != null)
				NGUITools.Destroy(iconTransform.gameObject);

			string sprite = pm.items[index].spriteName;
			GameObject icon = ItemFactory.Instance.AddIcon(sprite, current, 1f, 1f);
			icon.name = "Icon";

			// Every button is reset to the unselected color; callers re-highlight after the
			// rebuild.
			SetHighlightColor(count, false);

			
			UILabel itemNumber = current.transform.FindChild("Count").GetComponent<UILabel>();
			
			// Stackable items show their count from itemStackCount by id; others show no number.
			if(pm.items[index].stackable)
			{
				itemNumber.text = pm.itemStackCount[pm.items[index].id].ToString();
			}
			else
			{
				itemNumber.text = string.Empty;
			}

			// Add listener for item on pressed
			UIEventListener listener = UIEventListener.Get(current);
			int m_index = index;
			if(listener)
			{
				listener.onPress = delegate(GameObject go, bool pressed) 
				{   
					if(pressed)
						return;
					
					SetHighlightColor(highlighted, false);
					SetHighlightColor(count, true);
					ShowActions(m_index);
				};
			}
		}
		
		// Lays the grid out again on its next update, placing the new clones.
		grid.repositionNow = true;
		
		
		prevButton.GetComponent<UIButton>().isEnabled = true;
		nextButton.GetComponent<UIButton>().isEnabled = true;
		
		if(page == 0)
			prevButton.GetComponent<UIButton>().isEnabled = false;
		
		if(page == (totalPage-1))
		{
			nextButton.GetComponent<UIButton>().isEnabled = false;
		}

		// Item count against inventory slot capacity.
		itemCountLabel.text = pm.items.Count.ToString() + " / " + pm.invSlot.ToString();

	}

	public void ShowActions(int index)
	{
		InventoryItem item = pm.items[index];

		// Expansion, artifact and equipment are checked in turn; any other item type uses the
		// consumable pane.
		if(item is InvExpansion)
			ShowExpandPane(item);
		else if(item is Artifact)
			ShowArtPane(item);
		else if(item is Equipment)
			ShowEquipPane(item);
		else
			ShowConPane(item);
	}

	public void ShowExpandPane(InventoryItem item)
	{
		NGUITools.SetActiveSelf(expandPane, true);
		NGUITools.SetActiveSelf(conPane, false);
		NGUITools.SetActiveSelf(artPane, false);
		NGUITools.SetActiveSelf(equipPane, false);

		// Cost grows with past expansions: expandCount 0 costs 3, 2 costs 9.
		float cost = (((InvExpansion)item).expandCount + 1) * 3f;

		expandNameLabel.text = item.name;
		expandDescLabel.text = item.description;

		expandButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_BUY");
		expandButton.transform.FindChild("CostLabel").GetComponent<UILabel>().text = cost.ToString();

		// Assigning onPress replaces the previous handler, so only the most recently shown item's
		// action runs.
		UIEventListener listener = UIEventListener.Get(expandButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				// Without enough gold a message box opens whose follow-up reopens the item panel;
				// ShowErrorMessage removes this one.
				if(pm.GetResourceCount("Gold") < cost)
				{
					ShowErrorMessage(StringsFactory.Instance.GetString("MSG_NO_GOLD"),
					                 new VoidDelegate(GameManager.Instance.viewManager.ShowItemPanel));
				}
				else
				{
					GoogleAnalyticsHelper.ExpandInventoryEvent();

					pm.UseResource("Gold", cost);

					// The item's ResolveRoutine applies the expansion; the grid is rebuilt and the
					// pane redrawn so the new cost shows.
					item.ResolveRoutine.Invoke();
						
					RefreshGrid();
					SetHighlightColor(0, true);
					ShowExpandPane(item);
				}
			};
		}
	}

	public void ShowConPane(InventoryItem item)
	{
		NGUITools.SetActiveSelf(conPane, true);
		NGUITools.SetActiveSelf(expandPane, false);
		NGUITools.SetActiveSelf(artPane, false);
		NGUITools.SetActiveSelf(equipPane, false);

		conNameLabel.text = item.name;
		conDescLabel.text = item.description;

		// Refresh icon
		Transform iconTransform = conIcon.transform.Find("Icon");
		if (iconTransform != null)
			NGUITools.Destroy(iconTransform.gameObject);

		string sprite = item.spriteName;
		GameObject icon = ItemFactory.Instance.AddIcon(sprite, conIcon.gameObject, 0.58f, 0.58f);
		icon.name = "Icon";

		conUseButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_USE");


		UIEventListener listener = UIEventListener.Get(conUseButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				if(item.ResolveRoutine != null)
					item.ResolveRoutine.Invoke();

				pm.ConsumeItem(item.id, 1, true);

					
				// Saved before RefreshGrid, whose ClearEntries resets highlighted to 0.
				int toSelect = item.index;
				int toHighlight = highlighted;

				RefreshGrid();

				// If a stack remains, the same item stays selected in the same slot. Otherwise the
				// next item slides into that slot, and if the removed item was last, selection
				// steps back to the last button: page 0 with 5 items leaves end 4, so button 3.
				if(item.stackable && pm.itemStackCount.ContainsKey(item.id))
				{
					SetHighlightColor(toHighlight, true);
					ShowActions(item.index);
				}
				else
				{
					if(toSelect == pm.items.Count)
					{
						toSelect--;
						toHighlight = end - start - 1;
					}

					SetHighlightColor(toHighlight, true);
					ShowActions(toSelect);
				}
			};
		}

		float breakCost = 1;

		conBreakButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_BREAK");
		conBreakButton.transform.FindChild("CostLabel").GetComponent<UILabel>().text = breakCost.ToString();

		listener = UIEventListener.Get(conBreakButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				int toSelect = item.index;
				int toHighlight = highlighted;

				// Breaking pays breakCost gold and removes the item at its index, whether or not
				// it stacks.
				pm.AddResource("Gold", breakCost);
				pm.RemoveItem(toSelect);

				RefreshGrid();

				if(item.stackable && pm.itemStackCount.ContainsKey(item.id))
				{
					SetHighlightColor(toHighlight, true);
					ShowActions(toSelect);
				}
				else
				{
					if(toSelect == pm.items.Count)
					{							
						toSelect--;
						
						toHighlight = end - start-1;
					}

					SetHighlightColor(toHighlight, true);
					ShowActions(toSelect);
				}
			};
		}
	}

	public void ShowArtPane(InventoryItem item)
	{
		NGUITools.SetActiveSelf(artPane, true);
		NGUITools.SetActiveSelf(conPane, false);
		NGUITools.SetActiveSelf(expandPane, false);
		NGUITools.SetActiveSelf(equipPane, false);

		artNameLabel.text = item.name;
		artDescLabel.text = item.description;

		Artifact artifact = (Artifact) item;

		// Read when the pane is shown; the upgrade handler uses this captured value.
		float upgradeCost = artifact.cost;
		float breakCost = 1;

		artUpgradeButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_UPGRADE");
		artUpgradeButton.transform.FindChild("CostLabel").GetComponent<UILabel>().text =
			MathUtil.GetNumericString(upgradeCost);

		// Refresh icon
		Transform iconTransform = artIcon.transform.Find("Icon");
		if (iconTransform != null)
			NGUITools.Destroy(iconTransform.gameObject);

		string sprite = item.spriteName;
		GameObject icon = ItemFactory.Instance.AddIcon(sprite, artIcon.gameObject, 0.58f, 0.58f);
		icon.name = "Icon";

		UIEventListener listener = UIEventListener.Get(artUpgradeButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				if(pm.GetResourceCount("Gold") < upgradeCost)
				{
					ShowErrorMessage(StringsFactory.Instance.GetString("MSG_NO_GOLD"),
					                 new VoidDelegate(GameManager.Instance.viewManager.ShowItemPanel));
				}
				else
				{
					// The pane is redrawn first to show the new cost, then the grid is rebuilt and
					// the saved highlight restored.
					int indexToHighlight = highlighted;
				
					pm.UseResource("Gold", upgradeCost);
					artifact.LevelUp();
					
					ShowArtPane(item);
					RefreshGrid();
					SetHighlightColor(indexToHighlight, true);
				}
			};
		}


		artBreakButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_BREAK");
		artBreakButton.transform.FindChild("CostLabel").GetComponent<UILabel>().text = breakCost.ToString();

		listener = UIEventListener.Get(artBreakButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				int toSelect = item.index;
				int toHighlight = highlighted;

				((Artifact)item).Revert.Invoke();

				// Runs after the artifact's Revert delegate; every broken artifact leaves the
				// list, so the step-back check below needs no stack test.
				pm.AddResource("Gold", breakCost);
				pm.RemoveItem(toSelect);
				
				RefreshGrid();	

				if(pm.items.Count == toSelect)
				{							
					toSelect--;
					
					toHighlight = end - start-1;
				}


				SetHighlightColor(toHighlight, true);
				ShowActions(toSelect);
			};
		}
	}

	public void ShowEquipPane(InventoryItem item)
	{
		NGUITools.SetActiveSelf(equipPane, true);
		NGUITools.SetActiveSelf(artPane, false);
		NGUITools.SetActiveSelf(conPane, false);
		NGUITools.SetActiveSelf(expandPane, false);

		equipNameLabel.text = item.name;
		equipDescLabel.text = item.description;

		Equipment equipment = (Equipment) item;

		// Adds a blank line before the bonuses, then one "+value label" line per entry; keys other
		// than Hp, Tap and Dps get no label text.
		if(equipment.bonus.Count > 0)
		{
			equipDescLabel.text += "\n";
		}

		foreach(KeyValuePair<string, float> pairs in equipment.bonus)
		{
			equipDescLabel.text += "\n" + "+" + pairs.Value.ToString() + " ";

			switch(pairs.Key)
			{
				case "Hp":	equipDescLabel.text += StringsFactory.Instance.GetString("UI_HP");
					break;
				case "Tap":	equipDescLabel.text += StringsFactory.Instance.GetString("UI_TAP");
					break;
				case "Dps":	equipDescLabel.text += StringsFactory.Instance.GetString("UI_DPS");
					break;
			}
		}
	}

	/// <summary>
	/// Only a selected call updates highlighted; index is a button position and must be below
	/// gridButtons.Count.
	/// </summary>
	public void SetHighlightColor(int index, bool selected)
	{
		Color color = new Color(0.6f, 0.3f, 0.56f, 1f);
		
		if(selected)
		{
			color = new Color(0f, 1f, 0.94f, 1f);
			highlighted = index;
		}
		
		UISprite sprite = gridButtons[index].transform.FindChild("BG").GetComponent<UISprite>();
		sprite.color = color;
	}

	public void ClearEntries()
	{
		// Remove all grid items
		while(gridButtons.Count > 1)
		{
			NGUITools.Destroy(gridButtons[1].gameObject);
			gridButtons.RemoveAt(1);
		}
		
		grid.repositionNow = true;
		highlighted = 0;
	}
	
	public void InitPrevButton()
	{
		UIEventListener listener = UIEventListener.Get(prevButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;
				
				this.page--;
				RefreshGrid();
				SetHighlightColor(0, true);
				// Selects the new page's first item: page 2 gives item 32.
				ShowActions(GRID_COUNT*page);
			};
		}
	}
	
	public void InitNextButton()
	{
		UIEventListener listener = UIEventListener.Get(nextButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;
				
				this.page++;
				RefreshGrid();
				SetHighlightColor(0, true);
				ShowActions(GRID_COUNT*page);
			};
		}
	}
	
	public void InitCloseButton()
	{
		UIEventListener listener = UIEventListener.Get(closeButton);
		
		if(listener)
		{
			listener.onClick= delegate(GameObject go) 
			{   
				// Landscape empties the middle pane; portrait brings the missions panel back.
				if(gm.lansdscape)
				{
					gm.viewManager.EmptyMidPane();
				}
				else
				{
					gm.viewManager.ShowMissionsPanel();
				}

				gm.viewManager.RemovePanel(this.gameObject);
			};
		}
	}

	/// <summary>
	/// Opens a centered message box with its background hidden and an OK button that runs
	/// postRoutine, then removes this panel; the callers pass ShowItemPanel so the inventory
	/// reopens.
	/// </summary>
	public void ShowErrorMessage(string message, VoidDelegate postRoutine)
	{
		GameObject prefab = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
		GameObject window = GameManager.Instance.viewManager.AddPanel(prefab, false, true);
		CustomMessageBox customMsgBox = window.GetComponent<CustomMessageBox>();
		customMsgBox.PlaceMid();
		customMsgBox.Init(message, StringsFactory.Instance.GetString("UI_OK"), postRoutine, false);
		NGUITools.SetActiveSelf(customMsgBox.bg.gameObject, false);
		GameManager.Instance.viewManager.RemovePanel(this.gameObject);
	}
}
