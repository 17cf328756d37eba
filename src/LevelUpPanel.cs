/*
 * Lists party members that have a view reference as HeroEntry rows in a table, five per page, with
 * prev and next buttons moving between pages. Start fetches the party manager, wires the page
 * buttons and builds the first page. In landscape mode the window is placed in the right pane and
 * the close button is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelUpPanel : MonoBehaviour
{

	#region Variables

	private const int GRID_COUNT = 5;

	public GameObject windowBG;
	/// <summary>
	/// Element 0 is the template row, kept and reused as the first row of each page; ClearEntries
	/// destroys the rest.
	/// </summary>
	public List<HeroEntry> entries;
	public UITable heroTable;
	public GameObject closeButton;
	public UILabel noMemLabel;
	public GameObject prevButton;
	public GameObject nextButton;

	private int totalPage;
	private int page;

	private PartyManager pm;

	#endregion


	#region Initializer Routines

	void Start()
	{
		pm = GameManager.Instance.partyManager;
		InitPrevButton();
		InitNextButton();
		PopulateEntries();

		if(GameManager.Instance.lansdscape)
		{
			GameManager.Instance.viewManager.PlaceRight(windowBG.transform);
			NGUITools.SetActiveSelf(closeButton, false);
		}
	}

	#endregion

	#region Handler Routine

	public void ClearEntries()
	{
		while(entries.Count > 1)
		{
			NGUITools.Destroy(entries[1].gameObject);
			entries.RemoveAt(1);
		}
		heroTable.Reposition();
	}

	public void PopulateEntries()
	{
		ClearEntries();

		List<PartyMember> party = new List<PartyMember>();

		foreach(PartyMember p in pm.members)
		{
			// A viewReference of -1 leaves the member out of the list.
			if(p.viewReference != -1)
			{
				party.Add(p);
			}
		}

		if(party.Count == 0)
		{
			noMemLabel.text = StringsFactory.Instance.GetString("MSG_NO_MEMBERS");
			NGUITools.SetActiveSelf(noMemLabel.gameObject, true);
			NGUITools.SetActiveSelf(heroTable.gameObject, false);
			return;
		}
		NGUITools.SetActiveSelf(heroTable.gameObject, true);

		totalPage = party.Count / GRID_COUNT;
		if(party.Count % GRID_COUNT > 0)
		{
			totalPage = totalPage + 1;
		}
		// Pulls page back if the party shrank: on page 1 with the party down from 6 to 5 members,
		// totalPage is 1 and page becomes 0.
		page = page >= totalPage ? (totalPage - 1) : page;

		int startIndex = GRID_COUNT * page;
		int endIndex = startIndex + GRID_COUNT;
		
		if(endIndex > party.Count)
		{
			endIndex = party.Count;
		}

		for(int i = startIndex; i < endIndex; i ++)
		{
			GameObject memberObj = entries[0].gameObject;
			if(i > startIndex)
			{
				memberObj = NGUITools.AddChild(heroTable.gameObject, entries[0].gameObject);
			}

			HeroEntry entry = memberObj.GetComponent<HeroEntry>();

			entry.Init(party[i], this);

			// Only clones are appended, since the template is already at index 0.
			if(i > startIndex)
			{
				entries.Add(entry);
			}
		}
		// Repositions after adding rows so the table lays out the new clones.
		heroTable.Reposition();

		NGUITools.SetActiveSelf(noMemLabel.gameObject, false);

		RefreshEntries();

		prevButton.GetComponent<UIButton>().isEnabled = true;
		nextButton.GetComponent<UIButton>().isEnabled = true;

		if (page == 0)
		{
			prevButton.GetComponent<UIButton>().isEnabled = false;
		}
		if(page == totalPage - 1)
		{
			nextButton.GetComponent<UIButton>().isEnabled = false;
		}
	}

	public void RefreshEntries()
	{
		if(GameManager.Instance.partyManager.members.Count == 0)
		{
			return;
		}
		// Walks every child of the table, template included, so each child must carry a HeroEntry.
		foreach(Transform obj in heroTable.transform)
		{
			obj.GetComponent<HeroEntry>().RefreshStat();
		}
	}

	#endregion

	#region Button Routine

	public void InitCloseButton()
	{
		closeButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_CLOSE");
		UIEventListener listener = UIEventListener.Get(closeButton);
		if(listener)
		{
			listener.onClick = (GameObject go) => {
				// Re-enables the view manager's level-up button before removing this panel.
				GameManager.Instance.viewManager.levelUpButton.GetComponent<UIButton>().isEnabled = true;
				GameManager.Instance.viewManager.RemovePanel(gameObject);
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
					// PopulateEntries disables this button on the first page, keeping page at zero
					// or above.
					page--;
					PopulateEntries();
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
					page++;
					PopulateEntries();
				}
				return;
			};
		}
	}
	#endregion
}
