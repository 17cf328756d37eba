/*
 * Shows a paged nine-slot picker of the player's equipment and equips the chosen piece into one
 * slot of a party member. The list can be filtered by equipment type and minimum tier. Init stores
 * the target and the filter, builds the first page through RefreshGrid and wires the buttons.
 * RefreshGrid rebuilds the slots from a template button and gives each slot a press handler that
 * shows a tooltip while held and selects the item on release. The use button equips the selected
 * item, refreshes the hero profile panel and closes. Init sets the SpineUICamera depth to 1 and
 * Close sets it to 2.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class ItemPopupPanel : MonoBehaviour
{
	#region Variables

	/// <summary>
	/// Slots per page; it is also the divisor for the page count and the stride for each page's
	/// start index.
	/// </summary>
	private const int GRID_COUNT = 9;
	public GameObject windowBG;
	public UIGrid grid;
	public GameObject prevButton;
	public GameObject nextButton;
	public GameObject closeButton;
	public GameObject useButton;
	/// <summary>
	/// Element 0 is a template that stays in the grid and is reused as the first slot of every
	/// page; the rest are clones that ClearEntries destroys.
	/// </summary>
	public List<GameObject> gridButtons;
	public UILabel titleLabel;
	public UILabel emptyLabel;
	public GameObject tooltipPrefab;

	private int totalPage;
	private int page;

	private List<InventoryItem> items;
	private GameManager gm;
	private PartyMember member;
	private HeroProfilePanel profilePanel;

	/// <summary>
	/// Slot position on the current page, not an item index; SetHighlightColor sets it only when
	/// lighting a slot, so clearing a slot leaves it unchanged.
	/// </summary>
	private int highlighted;
	/// <summary>
	/// Absolute index into items, read by the use button.
	/// </summary>
	private int selected;

	private int equipIndex;
	private string type;
	private float tier;

	private Tooltip tooltip;

	#endregion
	#region Initializer Routines

	public void Init(PartyMember member, HeroProfilePanel profilePanel, int equipIndex, string type, float tier)
	{
		GameObject.Find ("SpineUICamera").GetComponent<Camera> ().depth = 1;
		
		this.gm = GameManager.Instance;
		this.member = member;
		this.profilePanel = profilePanel;
		this.equipIndex = equipIndex;
		this.type = type;
		this.tier = tier;
		this.items = new List<InventoryItem>();

		titleLabel.text = StringsFactory.Instance.GetString("UI_EQUIPMENT");

		RefreshGrid();
		// Pre-selects the first item so the use button has a target without a tap; with no items,
		// RefreshGrid has already disabled the use button.
		if(items.Count > 0)
		{
			SetHighlightColor(0, Color.white);
			selected = 0;
		}

		InitUseButton();
		InitCloseButton();
		InitPrevButton();
		InitNextButton();
	}

	#endregion
	#region Handler Routine

	public void ClearEntries()
	{
		while(gridButtons.Count > 1)
		{
			NGUITools.Destroy(gridButtons[1].gameObject);
			gridButtons.RemoveAt(1);
		}
		grid.repositionNow = true;

		// Resets the highlight so a stale slot never points past the rebuilt page.
		highlighted = 0;
	}

	public void RefreshGrid()
	{
		ClearEntries();

		items.Clear();

		foreach(InventoryItem i in gm.playerManager.items)
		{
			if(i is Equipment)
			{
				Equipment equip = (Equipment)i;
				// An empty type disables filtering; otherwise the type must match and the tier
				// must be at least the requested one.
				if(string.IsNullOrEmpty(type) || (equip.equipType == type && equip.tier >= tier))
				{
					items.Add(equip);
				}
			}
		}

		if(items.Count == 0)
		{
			NGUITools.SetActiveSelf(grid.gameObject, false);
			emptyLabel.text = StringsFactory.Instance.GetString("MSG_NO_EQUIPMENT");
			prevButton.GetComponent<UIButton>().isEnabled = false;
			nextButton.GetComponent<UIButton>().isEnabled = false;
			useButton.GetComponent<UIButton>().isEnabled = false;
			return;
		}
		NGUITools.SetActiveSelf(emptyLabel.gameObject, false);

		// Ceiling division: 20 items give 20 / 9 = 2 with remainder 2, so 3 pages, and page 2
		// spans indices 18 to 27, clamped to 20.
		totalPage = items.Count / GRID_COUNT;
		if(items.Count % GRID_COUNT > 0)
		{
			totalPage = totalPage + 1;
		}
		int startIndex = GRID_COUNT * page;
		int endIndex = startIndex + GRID_COUNT;
		
		if(endIndex > items.Count)
		{
			endIndex = items.Count;
		}

		for(int i = startIndex; i < endIndex; i ++)
		{
			int count = i - startIndex;
			GameObject btnObj = gridButtons[0];
			// The first item of a page uses the template and later ones clone it, so
			// gridButtons[count] lines up with slot count after the loop.
			if(i > startIndex)
			{
				btnObj = NGUITools.AddChild(grid.gameObject, gridButtons[0].gameObject);
				gridButtons.Add(btnObj);
			}

			UIEventListener listener = UIEventListener.Get(btnObj);
			// Copied on each iteration so every handler keeps its own absolute item index
			// alongside its on-page slot count.
			int index = i;
			if(listener)
			{
				listener.onPress = (GameObject go, bool pressed) => {
					if(pressed)
					{

						// Removes any tooltip still open from an earlier press before adding a new
						// panel.
						if(tooltip != null)
						{
							gm.viewManager.RemovePanel(tooltip.gameObject);
						}

						GameObject tooltipObj = gm.viewManager.AddPanel(tooltipPrefab, false, false);
						tooltip = tooltipObj.GetComponent<Tooltip>();
						tooltip.Init(gridButtons[count].transform.position, GetTooltipTexts(index));
					}
					else
					{
						if(tooltip != null)
						{
							gm.viewManager.RemovePanel(tooltip.gameObject);
						}
						// Clears the previously lit slot, lights the released one and records its
						// item as the selection.
						SetHighlightColor(highlighted, Color.clear);
						SetHighlightColor(count, Color.white);
						selected = index;
					}
					return;
				};
			}

			// New and reused slots start unlit, since the template may still carry the color from
			// the previous page.
			SetHighlightColor(count, Color.clear);

			// Removes the template's old icon, and clones inherit a copy of it, so each slot gets
			// a fresh icon for every page.
			Transform icon = btnObj.transform.Find("Icon");
			if(icon != null)
			{
				NGUITools.Destroy(icon.gameObject);
			}

			string spriteName = items[i].spriteName;
			GameObject iconObj = Singleton<ItemFactory>.Instance.AddIcon(spriteName, btnObj, 0.65f, 0.65f);
			iconObj.name = "Icon";
		}

		prevButton.GetComponent<UIButton>().isEnabled = true;
		nextButton.GetComponent<UIButton>().isEnabled = true;

		// With a single page both checks pass and both arrows end up disabled.
		if (page == 0)
		{
			prevButton.GetComponent<UIButton>().isEnabled = false;
		}
		if(page == totalPage - 1)
		{
			nextButton.GetComponent<UIButton>().isEnabled = false;
		}
	}

	/// <summary>
	/// Returns two strings: the equipment name, then its description with one line per bonus. A
	/// bonus Hp = 5 adds a blank line, then "+5 " followed by the localized HP label; keys other
	/// than Hp, Tap and Dps get the number with no label.
	/// </summary>
	public List<string> GetTooltipTexts(int index)
	{
		List<string> texts = new List<string>();

		Equipment equip = (Equipment)items[index];

		string name = equip.name;
		string description = equip.description;

		if(equip.bonus.Count > 0)
		{
			description = description + "\n";
		}

		foreach(KeyValuePair<string, float> bonus in equip.bonus)
		{
			description = description + "\n+" + (bonus.Value).ToString() + " ";
			switch(bonus.Key)
			{
				case "Hp":
				description = description + StringsFactory.Instance.GetString("UI_HP");
				break;
				case "Tap":
				description = description + StringsFactory.Instance.GetString("UI_TAP");
				break;
				case "Dps":
				description = description + StringsFactory.Instance.GetString("UI_DPS");
				break;
			}
		}

		texts.Add(name);
		texts.Add(description);

		return texts;
	}

	#endregion
	#region Button Routine

	public void InitUseButton()
	{
		useButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_USE");
		UIEventListener listener = UIEventListener.Get(useButton);
		if(listener)
		{
			listener.onPress = (GameObject go, bool pressed) => {
				if(pressed)
				{
				}
				else
				{
					// The entry's own index field is what Equip takes, together with the target
					// equip slot and the member.
					int index = items[selected].index;
					gm.playerManager.Equip(index, equipIndex, member);

					profilePanel.Init(member, false);

					Close();
				}
				return;
			};
		}
	}

	public void InitPrevButton()
	{
		UIEventListener listener = UIEventListener.Get(prevButton);
		if(listener)
		{
			listener.onPress = (GameObject go, bool pressed) => {
				if(pressed)
				{
				}
				else
				{
					// RefreshGrid disables this button on page 0, which keeps page from going
					// negative.
					page--;
					RefreshGrid();
				}
				return;
			};
		}
	}

	public void InitNextButton()
	{
		UIEventListener listener = UIEventListener.Get(nextButton);
		if(listener)
		{
			listener.onPress = (GameObject go, bool pressed) => {
				if(pressed)
				{
				}
				else
				{
					// RefreshGrid disables this button on the last page, so page stays below
					// totalPage.
					page++;
					RefreshGrid();
				}
				return;
			};
		}
	}

	public void InitCloseButton()
	{
		UIEventListener listener = UIEventListener.Get(closeButton);
		if(listener)
		{
			listener.onPress = (GameObject go, bool pressed) => {
				if(pressed)
				{
				}
				else
				{
					Close ();
				}
				return;
			};
		}
	}

	public void Close()
	{
		gm.viewManager.RemovePanel(gameObject);

		GameObject.Find ("SpineUICamera").GetComponent<Camera> ().depth = 2;
	}

	#endregion

	#region Misc Routine

	public void SetHighlightColor(int index, Color color)
	{
		// With no items no slots were built, so there is nothing to color.
		if(items.Count == 0)
		{
			return;
		}

		if(color != Color.clear)
		{
			highlighted = index;
		}
		// Each slot button must have a child named Highlight that carries a UISprite.
		UISprite sprite = gridButtons[index].transform.FindChild("Highlight").GetComponent<UISprite>();
		sprite.color = color;
	}

	#endregion
}
