/*
 * Lets the player pick up to five benched heroes for a mission raid on a paged grid of 12 icons,
 * showing the estimated completion time and enabling Begin once anyone is chosen. Init caches the
 * managers, builds the bench list and a parallel list of selection flags, wires the buttons, then
 * renders the first page. Each icon press toggles its flag and refreshes the time and the Begin
 * state. Paging rebuilds the grid from the same lists, so selections survive page changes, and
 * Begin hands the selected members to the raid manager.
 */
using System.Text;
using System.Collections.Generic;

using UnityEngine;

public class RaidPanel: MonoBehaviour
{
	private const int GRID_COUNT = 12;

	public GameObject windowBG;
	public UIGrid grid;
	public GameObject prevButton;
	public GameObject nextButton;
	public GameObject closeButton;
	public GameObject beginButton;
	public List<GameObject> gridButtons;
	public UILabel timeLabel;
	public UILabel emptyLabel;

	private MissionsPanel missionsPanel;
	private MissionData mission;
	private int totalPage;
	private int page;
	private int memCount;
	private PartyManager pm;
	private GameManager gm;

	/// <summary>
	/// Pairs each benched member with its index in memberBench; selectStates holds one flag per
	/// entry at the same position.
	/// </summary>
	private List<KeyValuePair<int, PartyMember>> members;

	private List<bool> selectStates;

	public void Init(MissionsPanel parent, MissionData mission)
	{
		this.missionsPanel = parent;
		this.mission = mission;
		gm = GameManager.Instance;
		pm = gm.partyManager;
		page = 0;
		memCount = 0;
		SetupMembers();
		InitPrevButton();
		InitNextButton();
		InitCloseButton();
		InitBeginButton();
		RefreshGrid();
		RefreshTime();
		RefreshBeginButton();
		if(gm.lansdscape)
			gm.viewManager.PlaceLeft(windowBG.transform);
	}

	public void SetupMembers()
	{
		members = new List<KeyValuePair<int, PartyMember>>();
		for(int i = 0; i < pm.memberBench.Count; i++)
		{
			if(pm.memberBench[i].placement == HeroPlacement.BENCH)
				members.Add(new KeyValuePair<int, PartyMember>(i, pm.memberBench[i]));
		}
		
		selectStates = new List<bool>();
		for(int i = 0; i < members.Count; i++)
		{
			selectStates.Add(false);
		}
	}

	public void ClearEntries()
	{
		// Element 0 is the template that is reused for each page's first icon, so only the clones
		// after it are destroyed.
		while(gridButtons.Count > 1)
		{		
			NGUITools.Destroy(gridButtons[1].gameObject);
			gridButtons.RemoveAt(1);
		}
		grid.repositionNow = true;
	}

	public void RefreshGrid()
	{
		ClearEntries();

		if(members.Count == 0)
		{
			NGUITools.SetActiveSelf(grid.gameObject, false);
			emptyLabel.text = StringsFactory.Instance.GetString("MSG_NO_HEROES");
		}
		else
		{
			NGUITools.SetActiveSelf(emptyLabel.gameObject, false);
		}

		// Ceiling division: 25 members give 25 / 12 = 2 plus one for the remainder, so 3 pages,
		// and page 2 shows only index 24 once endIndex is clamped from 36 to 25.
		totalPage = members.Count / GRID_COUNT;
		if(members.Count % GRID_COUNT > 0)
			totalPage++;
		int startIndex = GRID_COUNT * page;
		int endIndex = startIndex + GRID_COUNT;
		if(endIndex > members.Count)
			endIndex = members.Count;
		for(int j = startIndex; j < endIndex; j++)
		{
			GameObject buttonObj = gridButtons[0];
			if(j > startIndex)
			{
				buttonObj = NGUITools.AddChild(grid.gameObject, gridButtons[0].gameObject);
				gridButtons.Add(buttonObj);
			}
			UISprite icon = buttonObj.transform.FindChild("HeroIcon").GetComponent<UISprite>();
			icon.spriteName = members[j].Value.icon;
			SelectButton(buttonObj, selectStates[j]);

			UIEventListener buttonListener = UIEventListener.Get(buttonObj);
			// Copied on each iteration so each closure keeps its own member index rather than the
			// loop variable's final value.
			int index = j;
			if(buttonListener)
			{
				buttonListener.onPress = delegate(GameObject go, bool pressed)
				{
					if(pressed)
						return;
					// A new pick is refused once five are selected, but deselecting is always
					// allowed.
					if(!selectStates[index] && memCount == 5)
						return;
					selectStates[index] = !selectStates[index];
					SelectButton(buttonObj, selectStates[index]);
					RefreshTime();
					RefreshBeginButton();
					if(selectStates[index])
						memCount++;
					else
						memCount--;
				};
			}
		}
		grid.repositionNow = true;

		prevButton.GetComponent<UIButton>().isEnabled = true;
		nextButton.GetComponent<UIButton>().isEnabled = true;

		if(page == 0)
		{
			prevButton.GetComponent<UIButton>().isEnabled = false;
		}
		// With no members totalPage is 0, so both paging buttons end up disabled; the disabled
		// states keep page within 0 to totalPage − 1.
		if(page >= totalPage - 1)
		{
			nextButton.GetComponent<UIButton>().isEnabled = false;
		}
	}

	public	void	SelectButton(GameObject button, bool selected)
	{
		// Both the darken overlay and the mark child must exist on every grid button, or Find
		// returns null here.
		Transform buttonDarken = button.transform.Find("SelectDarken");
		NGUITools.SetActiveSelf(buttonDarken.gameObject, selected);
		Transform buttonMark = button.transform.Find("SelectMark");
		NGUITools.SetActiveSelf(buttonMark.gameObject, selected);
	}

	public void InitPrevButton()
	{
		UIEventListener buttonListener = UIEventListener.Get(prevButton);
		if(buttonListener)
		{
			buttonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				page--;
				RefreshGrid();
			};
		}
	}

	public void InitNextButton()
	{
		UIEventListener buttonListener = UIEventListener.Get(nextButton);
		if(buttonListener)
		{
			buttonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				page++;
				RefreshGrid();
			};
		}
	}

	public void InitCloseButton()
	{
		UIEventListener buttonListener = UIEventListener.Get(closeButton);
		if(buttonListener)
		{
			buttonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				gm.viewManager.EmptyLeftPane();
				gm.viewManager.RemovePanel(gameObject);
				NGUITools.SetActiveSelf(missionsPanel.gameObject, true);
			};
		}
	}

	public void InitBeginButton()
	{
		beginButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_BEGIN");
		UIEventListener buttonListener = UIEventListener.Get(beginButton);
		if(buttonListener)
		{
			buttonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				// Registers the raid with the members selected across all pages, then closes this
				// panel and reopens the missions panel.
				RaidManager.Instance.AddRaid(mission, GetRaidMembers());
				gm.viewManager.EmptyLeftPane();
				gm.viewManager.RemovePanel(gameObject);
				gm.viewManager.ShowMissionsPanel();
			};
		}
	}

	public	List<PartyMember> GetRaidMembers()
	{
		List<PartyMember> raidMembers = new List<PartyMember>();
		for(int i = 0; i < selectStates.Count; i++)
		{
			if(selectStates[i])
				raidMembers.Add(members[i].Value);
		}
		return raidMembers;
	}

	public	void	RefreshTime()
	{
		timeLabel.text = string.Empty;
		List<PartyMember> raidMembers = new List<PartyMember>();
		for(int i = 0; i < selectStates.Count; i++)
		{
			if(selectStates[i])
				raidMembers.Add(members[i].Value);
		}
		if(raidMembers.Count == 0)
		{
			return;
		}
		// The raid time is treated as seconds, and nothing is shown while no one is selected.
		float time = Raid.GetRaidTime(mission, raidMembers);
		System.TimeSpan timeSpan = System.TimeSpan.FromSeconds(time);
		string format = string.Empty;
       
        // Days and hours appear only when they are non-zero or a larger unit comes before them:
        // 93784 s gives "1:02:03:04", 3661 s gives "01:01:01" and 65 s gives "01:05".
        if (timeSpan.Days > 0) {
            format += timeSpan.Days.ToString();
        }
       
        if (timeSpan.Hours > 0 || format.Length > 0) {
            if (format.Length > 0) {
                format += ":";
            }
            format += timeSpan.Hours.ToString("D2");
        }
       
        if (format.Length > 0) {
            format += ":";
        }
      	format += timeSpan.Minutes.ToString("D2") + ":" +
            timeSpan.Seconds.ToString("D2");
		timeLabel.text += StringsFactory.Instance.GetString("MSG_TIME_COMPLETE") + ": " + format;
	}

	/// <summary>
	/// Begin is enabled exactly when at least one member is selected on any page.
	/// </summary>
	public	void	RefreshBeginButton()
	{
		bool activate = false;
		for(int i = 0; i < selectStates.Count; i++)
		{
			if(selectStates[i])
				activate = true;
		}
		beginButton.GetComponent<UIButton>().isEnabled = activate;
	}
}
