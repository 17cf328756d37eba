/*
 * Shows the party's bench members as a paged list of four entries per page, with previous and next
 * buttons and, in portrait layout only, a close button. Start places the window for the current
 * orientation, wires the buttons, then calls InitEntries. InitEntries rebuilds the grid for the
 * shared page field, and the page buttons change that field and call InitEntries again. Element 0
 * of selection acts as a template: it is kept, reused for the page's first member and cloned for
 * the rest, while the clones are destroyed on each rebuild.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HeroSelectPanel : MonoBehaviour
{
	public GameObject windowBG;
	public GameObject closeButton;
	public GameObject prevButton;
	public GameObject nextButton;

	/// <summary>
	/// Element 0 is the template entry and is never destroyed; later elements are per-page clones.
	/// </summary>
	public List<HeroSelection> selection;
	public UIGrid grid;


	private int totalPage;
	/// <summary>
	/// Zero-based page index, changed only by the page buttons and the clamp in InitEntries.
	/// </summary>
	private int page;
	private PartyManager partyManager;

	public const int ITEM_SELECT_NUM = 4;

	// Use this for initialization
	void Start () 
	{
		partyManager = GameManager.Instance.partyManager;

		page = 0;

		// In landscape the window goes to the right pane with no close button; in portrait the
		// missions panel is hidden and the close button is wired instead.
		if(GameManager.Instance.lansdscape)
		{
			GameManager.Instance.viewManager.PlaceRight(windowBG.transform);
			NGUITools.SetActiveSelf(closeButton, false);

			ViewManager.BringToFront(windowBG.gameObject, GameManager.Instance.viewManager.rightPopupPanel.gameObject, 1);
		}
		else
		{
			GameManager.Instance.viewManager.HideMissionsPanel();
			InitCloseButton();
		}

		InitPrevButton();
		InitNextButton();

		InitEntries();
	}

	public void InitEntries()
	{
		// An empty bench hides the template, disables both page buttons and leaves page unchanged.
		if(partyManager.memberBench.Count == 0)
		{
			prevButton.GetComponent<UIButton>().isEnabled = false;
			nextButton.GetComponent<UIButton>().isEnabled = false;

			NGUITools.SetActiveSelf(selection[0].gameObject, false);

			return;
		}
		else
		{ 
			NGUITools.SetActiveSelf(selection[0].gameObject, true);
		}

		// Ceiling division: 9 members give 9 / 4 = 2 pages plus 1 for the remainder, so 3 pages.
		totalPage = partyManager.memberBench.Count / ITEM_SELECT_NUM;

		if(partyManager.memberBench.Count % ITEM_SELECT_NUM > 0)
			totalPage++;

		// Steps back when the bench shrank past the current page: on page 2 with 9 members,
		// dropping to 8 gives 2 pages, so page becomes 1.
		if(page == totalPage)
		{
			page--;
		}

		// Remove all grid items
		for(int i=1; i<selection.Count; i++)
		{
			NGUITools.Destroy(selection[i].gameObject);
		}

		// Drops the destroyed clones from the list; at most three exist, since a page holds four
		// entries.
		for(int i=1; i<ITEM_SELECT_NUM; i++)
		{
			if(selection.Count > 1)
				selection.RemoveAt(1);
		}

		// Page 1 with 6 members gives start 4 and end 8, clamped to 6, so two entries.
		int start = ITEM_SELECT_NUM * page;
		int end = start + ITEM_SELECT_NUM;

		if(end > partyManager.memberBench.Count)
		{
			end = partyManager.memberBench.Count;
		}

		// Instantiate grid items and fill
		int count=0;
		for(int index=start; index<end; index++)
		{
			// The page's first member reuses the template; each other one is a clone parented to
			// the grid and bound to its own bench index.
			if(index == start)
			{
				selection[count].Init(index, this);
			}
			else
			{
				GameObject current = NGUITools.AddChild(grid.gameObject, selection[0].gameObject);
				HeroSelection gridItem = current.GetComponent<HeroSelection>();
				gridItem.Init(index, this);
				selection.Add(gridItem);
			}

			count++;
		}

		grid.Reposition();

		// count is the number of entries filled, so only those avatars refresh.
		RefreshAvatars(count);

		GameManager.Instance.viewManager.partyView.RefreshPartyStats();


		// Both are enabled first, then disabled at each end; with a single page both end up
		// disabled.
		prevButton.GetComponent<UIButton>().isEnabled = true;
		nextButton.GetComponent<UIButton>().isEnabled = true;

		if(page == 0)
			prevButton.GetComponent<UIButton>().isEnabled = false;

		if(page == (totalPage-1))
		{
			nextButton.GetComponent<UIButton>().isEnabled = false;
		}
	}

	public void RefreshAvatars(int count)
	{
		for(int i=0; i<count; i++)
		{
			selection[i].RefreshAvatar();
		}
	}





	public void InitPrevButton()
	{
		prevButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_PREV");
		UIEventListener listener = UIEventListener.Get(prevButton);
		
		if(listener)
		{
			// Acts on release only, so each tap moves one page.
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;
				
				this.page--;
				InitEntries();
			};
		}
	}

	public void InitNextButton()
	{
		nextButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_NEXT");

		UIEventListener listener = UIEventListener.Get(nextButton);
		
		if(listener)
		{
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;
				
				this.page++;
				InitEntries();
			};
		}
	}

	public void InitCloseButton()
	{
		closeButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_CLOSE");

		UIEventListener listener = UIEventListener.Get(closeButton);
		
		if(listener)
		{
			// Re-enables the party button, restores the missions panel in portrait, then removes
			// this panel.
			listener.onClick= delegate(GameObject go) 
			{   
				GameManager gm = GameManager.Instance;

				gm.viewManager.partyButton.GetComponent<UIButton>().isEnabled = true;

				if(!gm.lansdscape)
				{
					gm.viewManager.ShowMissionsPanel();
				}
				
				gm.viewManager.RemovePanel(this.gameObject);
			};
		}
	}
}
