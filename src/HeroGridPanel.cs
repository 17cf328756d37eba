/*
 * Shows the player's heroes as a paged grid of icon buttons with an info panel for the chosen
 * hero. It calls that hero into the party during a mission and opens its profile otherwise.
 * RefreshGrid rebuilds the member list and the current page's buttons, each button moves the
 * highlight and calls ShowInfo, and ShowInfo fills the panel and rewires the add button. A mission
 * call charges exp through AddMember at once but adds the hero to the party view only when the
 * spawned effect's animation calls back. Until then the static summonCount counts the call as
 * pending.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class HeroGridPanel : MonoBehaviour
{
    /// <summary>
    /// Buttons per page while an encounter is running; outside one, RefreshGrid uses 16.
    /// </summary>
    private const int GRID_COUNT = 9;

    public GameObject windowBG;

    public UIGrid grid;

    public GameObject infoWidget;

    public GameObject prevButton;
    public GameObject nextButton;
    public UILabel heroName;
    public UILabel tapValue;
    public UILabel battleValue;
    public UILabel skill;
    public UILabel costLabel;
    public UILabel viewLabel;
    public UILabel hpValue;
    public UILabel levelValue;
    public UILabel expLabel;
    public UILabel pageLabel;

    public UISprite boostIcon;

    public UIProgressBar levelProgress;

    public SpineSnapper spineSnapper;

    public GameObject addButton;
    public UILabel addLabel;

    public GameObject closeButton;

    /// <summary>
    /// Index 0 is the template button placed in the scene and is never destroyed. The rest are
    /// clones made by RefreshGrid and removed by ClearEntries.
    /// </summary>
    public List<GameObject> gridButtons;

    /// <summary>
    /// Index into members, not into gridButtons, of the hero shown in the info panel.
    /// </summary>
    public int selected;

    public UILabel emptyLabel;

    public UISprite spriteBg;

    private int totalPage;
    private int page;

    private int memCount;

    private PartyManager pm;
    private PartyView pv;

    private GameManager gm;

    /// <summary>
    /// Page-relative grid slot lit last, so the next press can clear it.
    /// </summary>
    private int highlighted;

    /// <summary>
    /// Party heroes first, then the rest, rebuilt by CreateMemberList on every RefreshGrid.
    /// </summary>
    private List<PartyMember> members;

    /// <summary>
    /// Shared by all instances: raised when a call starts and lowered when its effect callback
    /// runs. HeroEntry and RefreshStat both read it.
    /// </summary>
    public static int summonCount = 0;

    private void Start()
    {
        gm = GameManager.Instance;
        pm = gm.partyManager;
        pv = gm.viewManager.partyView;

        page = 0;

        // RefreshGrid must run before the members check below, because it is what creates the
        // list.
        InitPrevButton();
        InitNextButton();

        InitCloseButton();

        RefreshGrid();

        if(members.Count > 0)
        {
            SetHighlightColor(0, Color.white);
            ShowInfo(0);
        }

        // In landscape the window sits in the middle pane outside a mission and in the right pane
        // during one. During a mission the close button and background sprite are also hidden.
        if(gm.lansdscape)
        {
            if(GameManager.Instance.currentMission == null)
            {
                gm.viewManager.PlaceMid(windowBG.transform);
            }
            else
            {
                gm.viewManager.PlaceRight(windowBG.transform);
            }

            if(gm.currentMission != null)
            {
                NGUITools.SetActiveSelf(closeButton, false);
                NGUITools.SetActiveSelf(spriteBg.gameObject, false);
            }
        }        
    }

    public void CreateMemberList()
    {
        members = new List<PartyMember>();

        List<PartyMember> benchTwo = new List<PartyMember>();

        // Sorting into two lists and appending keeps bench order inside each group. For example,
        // bench [A bench, B party, C bench] gives [B, A, C].
        for(int i = 0; i < pm.memberBench.Count; i++)
        {
            if(pm.memberBench[i].placement == HeroPlacement.PARTY)
            {
                members.Add(pm.memberBench[i]);
            }
            else
            {
                benchTwo.Add(pm.memberBench[i]);
            }
        }

        members.AddRange(benchTwo);
    }

    public void RefreshGrid()
    {
        ClearEntries();
        CreateMemberList();

        // Count of heroes already in the party. The add handler uses it to pick the party view
        // slot for the call effect.
        memCount = pm.members.Count;

        // With no heroes, the template button and info panel are hidden and the paging state is
        // left as it was.
        if(members.Count == 0)
        {
            NGUITools.SetActiveSelf(gridButtons[0].gameObject, false);
            NGUITools.SetActiveSelf(infoWidget, false);

            return;
        }

        NGUITools.SetActiveSelf(gridButtons[0].gameObject, true);
        NGUITools.SetActiveSelf(infoWidget, true);

        int row = GRID_COUNT;
        if(GameManager.Instance.currentEncounter == null)
        {
            row = 16;
        }

        // Pages round up. For example, 20 heroes at 9 a page give 2 full pages plus 2 left over,
        // so 3 pages, and page 1 shows list entries 9 to 17.
        totalPage = members.Count/row;
        if(members.Count % row > 0)
        {
            totalPage++;
        }

        int start = row * page;
        int end = start + row;
        if(end > members.Count)
        {
            end = members.Count;
        }

        for(int i = start; i < end; i++)
        {
            int count = i-start;

            // Slot 0 reuses the template, and later slots are cloned from it and appended, so each
            // gridButtons index equals its slot number on the page.
            GameObject newButton = gridButtons[0];
            if(i > start)
            {
                newButton = NGUITools.AddChild(grid.gameObject, gridButtons[0].gameObject);
                gridButtons.Add(newButton);
            }

            SetHighlightColor(count, Color.clear);

            UIEventListener listener = UIEventListener.Get(newButton);

            // count and index are fresh in each iteration, so every handler keeps its own slot and
            // list position rather than the loop's final values.
            int index = i;
            if(listener)
            {
                listener.onPress = (GameObject go, bool pressed) => 
                {
                    if(pressed)
                    {
                    }
                    else
                    {
                        SetHighlightColor(highlighted, Color.clear);
                        
                        SetHighlightColor(count, Color.white);
                        ShowInfo(index);
                    }
                };
            }

            newButton.transform.FindChild("Icon").GetComponentInChildren<UISprite>().spriteName = members[i].icon;
        }

        grid.repositionNow = true;

        prevButton.GetComponent<UIButton>().isEnabled = true;
        nextButton.GetComponent<UIButton>().isEnabled = true;

        // The paging arrows are disabled on the first and last page. With a single page, both end
        // up disabled.
        if(page == 0)
        {
            prevButton.GetComponent<UIButton>().isEnabled = false;
        }

        if(page == totalPage-1)
        {
            nextButton.GetComponent<UIButton>().isEnabled = false;
        }

        pageLabel.text = (page+1).ToString() + " / " + totalPage.ToString();
    }

    public void SetHighlightColor(int index, Color color)
    {
        if(members.Count == 0)
        {
            return;
        }

        // Only a visible color records the slot, so clearing a slot leaves highlighted pointing at
        // the last lit one.
        if(color != Color.clear)
        {
            highlighted = index;
        }

        UISprite highlight = gridButtons[index].transform.FindChild("Highlight").GetComponent<UISprite>();
        highlight.color = color;
    }

    public void ClearEntries()
    {
        // Removes every clone from index 1 while keeping the template, then resets the highlight
        // to slot 0.
        while(gridButtons.Count > 1)
        {
            NGUITools.Destroy(gridButtons[1].gameObject);
            gridButtons.RemoveAt(1);
        }

        grid.repositionNow = true;

        highlighted = 0;
    }

    public void ShowInfo(int index)
    {
        if(members.Count == 0)
        {
            return;
        }

        selected = index;

        PartyMember member = members[selected];
        // Compared before the label is overwritten, so the Spine preview is rebuilt only when a
        // different hero is chosen.
        bool sameName = heroName.text == StringsFactory.Instance.GetString(member.name);

        // During a mission a hero placed in a raid isn't shown; a message takes the info panel's
        // place.
        if(GameManager.Instance.currentMission != null && member.placement == HeroPlacement.RAID)
        {
            NGUITools.SetActiveSelf(infoWidget, false);

            NGUITools.SetActiveSelf(emptyLabel.gameObject, true);
            emptyLabel.text = StringsFactory.Instance.GetString("MSG_HERO_RAID");
        }
        else
        {
            NGUITools.SetActiveSelf(infoWidget, true);
            NGUITools.SetActiveSelf(emptyLabel.gameObject, false);
        }


        if(!sameName)
        {
            spineSnapper.Refresh(member.spineAnim, member.skin);
        }        

        heroName.text = StringsFactory.Instance.GetString(member.name);
        skill.text = StringsFactory.Instance.GetString(member.activeSkill.name + "_NAME");

        levelValue.text = StringsFactory.Instance.GetString("UI_LEVEL") + " " + member.level.ToString() + " / " + member.maxLevel.ToString();

        // Bar fill is this level's exp over its cost. For example, 150 of 600 gives 0.25.
        levelProgress.value = member.levelExp/MathUtil.GetHeroLevelCost(member);

        expLabel.text = MathUtil.GetNumericString(member.levelExp) + " / " + MathUtil.GetNumericString(MathUtil.GetHeroLevelCost(member));

        hpValue.text = MathUtil.GetNumericString(member.maxHp);

        RefreshStat(member);

        UIEventListener listener = UIEventListener.Get(addButton);

        // The handler is reassigned on each ShowInfo, so only the hero shown last, captured as
        // member, can be added.
        if(listener)
        {
            listener.onPress = (GameObject go, bool pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
					if(GameManager.Instance.currentMission != null)
					{
	                    summonCount++;

	                    // The effect spawns at the party view slot just after the current members.
	                    // That count is read before AddMember refreshes memCount.
	                    Transform spawn = PoolManager.Pools["Effects"].Spawn("GroundRingCall", pv.members[memCount].transform.position, Quaternion.identity);
	                    AddMember(member);

	                    SpineAnimHandler handler = spawn.GetComponent<SpineAnimHandler>();
	                    // The hero joins the party view and its skill is added only when the
	                    // effect's animation calls back. An open level-up panel, if any, is
	                    // rebuilt then, and the pending count drops.
	                    handler.punchDelegate = () => 
	                    {
							pv.AddMember(member);
	                        pv.AddSkill(member.activeSkill);
	                        pv.RefreshExp(0f);
	                        pv.RefreshPartyStats();

							LevelUpPanel levelUp = FindObjectOfType<LevelUpPanel>();
							if(levelUp != null)
							{
	                            levelUp.PopulateEntries();
							}

	                        summonCount --;
	                    };
					}
					else
					{
						// Outside a mission, the same button opens the hero's profile instead.
						ShowProfile(member);
					}
                }
            };
        }        
    }

    public void ShowProfile(PartyMember member)
    {
        ViewManager vm = gm.viewManager;

        // Closing the profile brings the hero panel back.
        VoidDelegate profileClose = () => 
        {
            vm.ShowHeroPanel();
        };

        if(GameManager.Instance.lansdscape)
        {
            vm.EmptyRightPane();
            vm.EmptyMidPane();
        }

        GameObject panel = Resources.Load("Prefabs/GUI/HeroProfilePanel") as GameObject;
        GameObject go = vm.AddPanel(panel, false, true);
        HeroProfilePanel hero = go.GetComponent<HeroProfilePanel>();
        hero.Init(member, false);
        hero.InitConfirmButton(profileClose);

		GameManager.Instance.viewManager.summonButton2.GetComponent<UIButton>().isEnabled = true;
        GameManager.Instance.viewManager.RemovePanel(gameObject);
    }

    public void AddMember(PartyMember member)
    {
        // The summon cost is charged before the hero moves from the bench into the party.
        gm.playerManager.SpendExp(MathUtil.GetHeroSummonCost(member));

        // The bench slot is found by the name of the hero at selected, which ShowInfo set when
        // this hero was shown.
        int benchIndex = pm.GetBenchIndex(members[selected].name);
        pm.AddMember(benchIndex);

        if(GameManager.battleMode)
        {
            pm.PrepareForCombat(member);
        }

        // The grid is rebuilt on its first page because the called hero moves into the party group
        // at the front of the list, and slot 0 there shows the first hero.
        page = 0;
        RefreshGrid();

        if(members.Count > 0)
        {
            SetHighlightColor(0, Color.white);
            ShowInfo(0);
        }

        // RefreshGrid has just re-read memCount, so the button locks once the party holds five.
        if(memCount == 5)
        {
            addButton.GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void RefreshStat(PartyMember member)
    {
        tapValue.text = MathUtil.GetNumericString(member.tapDamage);
        battleValue.text = MathUtil.GetNumericString(member.GetCurrentDPS());

        // In a mission the action reads as a call with its summon cost; otherwise it reads as a
        // view with no cost shown.
        if(gm.currentMission != null)
        {
            NGUITools.SetActiveSelf(viewLabel.gameObject, false);
            NGUITools.SetActiveSelf(addLabel.gameObject, true);

            NGUITools.SetActiveSelf(boostIcon.gameObject, true);
            NGUITools.SetActiveSelf(costLabel.gameObject, true);

            addLabel.text = StringsFactory.Instance.GetString("UI_CALL");
            costLabel.text = string.Empty + MathUtil.GetNumericString(MathUtil.GetHeroSummonCost(member));
        }
        else
        {
            NGUITools.SetActiveSelf(viewLabel.gameObject, true);

            NGUITools.SetActiveSelf(addLabel.gameObject, false);

            NGUITools.SetActiveSelf(boostIcon.gameObject, false);
            NGUITools.SetActiveSelf(costLabel.gameObject, false);

            viewLabel.text = StringsFactory.Instance.GetString("UI_VIEW");
        }

        // Adding is blocked for a hero already in the party, when the party view is full, when
        // members plus pending summons reach five, or in a mission when boost can't pay the summon cost.
        if(member.placement == HeroPlacement.PARTY || pv.IsFull() || pv.memCount + summonCount == 5 || (gm.currentMission != null &&
           gm.playerManager.boostExp < MathUtil.GetHeroSummonCost(member)))
        {
            addButton.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            addButton.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void InitPrevButton()
    {
        UIEventListener listener = UIEventListener.Get(prevButton);

        if(listener)
        {
            listener.onPress = (GameObject go, bool pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
                    // RefreshGrid disables the arrows at the page bounds, which keeps page between
                    // 0 and totalPage - 1.
                    page--;
                    RefreshGrid();
                }
            };
        }
    }        

    public void InitNextButton()
    {   
        UIEventListener listener = UIEventListener.Get(nextButton);

        if(listener)
        {
            listener.onPress = (GameObject go, bool pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
                    page++;
                    RefreshGrid();
                }
            };
        }
    }

    public void InitCloseButton()
    {
        UIEventListener listener = UIEventListener.Get(closeButton);

        if(listener)
        {
            // Both panes are emptied before this panel is removed.
            listener.onClick = (GameObject go) => 
            {
                GameManager.Instance.viewManager.EmptyRightPane();
                GameManager.Instance.viewManager.EmptyMidPane();
                GameManager.Instance.viewManager.RemovePanel(gameObject);
            };
        }
    }
}
