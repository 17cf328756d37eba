/*
 * Shows achievements four per page in a grid, built from the achievement manager's values when the
 * panel starts. RefreshGrid destroys every entry but the first, reuses that first entry as a
 * template and clones it for the other slots on the page. It then enables only the paging buttons
 * that lead to an existing page. The prev and next handlers change page and call RefreshGrid
 * again. In landscape the window is placed on the right and the close button hidden; otherwise the
 * missions panel is hidden, and the close button restores it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AchievementsPanel : MonoBehaviour
{
    private const int GRID_COUNT = 4;

    public GameObject windowBG;
    public UIGrid grid;
    public GameObject prevButton;
    public GameObject nextButton;
    public GameObject closeButton;

    /// <summary>
    /// entries[0] is the template entry from the prefab and is never destroyed here; every other
    /// entry is a clone made by RefreshGrid.
    /// </summary>
    public List<AchievementEntry> entries;

    private int totalPage;
    private int page;
    List<GameAchievement> achievements;
    GameManager gm;

    /// <summary>
    /// The buttons are wired before the first RefreshGrid. page starts at 0, so prev is disabled on
    /// the first draw.
    /// </summary>
    void Start()
    {
        gm = Singleton<GameManager>.Instance;
        achievements = AchievementManager.Instance.achievements.Values.ToList();
        page = 0;

        InitPrevButton();
        InitNextButton();
        RefreshGrid();

        if (gm.lansdscape)
        {
            gm.viewManager.PlaceRight(windowBG.transform);
            NGUITools.SetActiveSelf(closeButton, false);
            ViewManager.BringToFront(windowBG.gameObject, Singleton<GameManager>.Instance.viewManager.rightPopupPanel.gameObject, 1);
        }
        else
        {
            gm.viewManager.HideMissionsPanel();
            InitCloseButton();
        }
	}

    public void ClearEntries()
    {
        // Removing at index 1 each time destroys the clones and keeps the template at index 0.
        while (entries.Count > 1)
        {
            NGUITools.Destroy(entries[1].gameObject);
            entries.RemoveAt(1);
        }
        grid.repositionNow = true;
    }
	
    public void RefreshGrid()
    {
        ClearEntries();

        // Ceiling division: 10 achievements give 10 / 4 = 2 pages plus 1 for the remainder, so 3
        // pages, and page 2 covers indices 8 and 9.
        totalPage = achievements.Count / GRID_COUNT;
        if (achievements.Count % GRID_COUNT > 0)
        {
            totalPage++;
        }

        int startIndex = GRID_COUNT * page;
        int endIndex = startIndex + GRID_COUNT;
        if (endIndex > achievements.Count)
        {
            endIndex = achievements.Count;
        }
        
        for (int i = startIndex; i < endIndex; i++)
        {
            // The first item of the page reuses the template. Later items clone it under the grid
            // and join entries, so the next ClearEntries removes them.
            AchievementEntry entryComp = entries[0];
            if (i > startIndex)
            {
                GameObject entryObj = NGUITools.AddChild(grid.gameObject, entries[0].gameObject);
                entryComp = entryObj.GetComponent<AchievementEntry>();
                entries.Add(entryComp);
            }

            entryComp.Init(achievements[i]);
        }

        grid.repositionNow = true;

        // Both buttons are enabled first and then disabled at the ends, which keeps page between 0
        // and totalPage - 1 as long as only these buttons change it.
        prevButton.GetComponent<UIButton>().isEnabled = true;
        nextButton.GetComponent<UIButton>().isEnabled = true;

        if (page == 0)
        {
            prevButton.GetComponent<UIButton>().isEnabled = false;
        }
        if (page == totalPage - 1)
        {
            nextButton.GetComponent<UIButton>().isEnabled = false;
        }
    }

    public void InitPrevButton()
    {
        UIEventListener componentListener = UIEventListener.Get(prevButton);
        if (componentListener)
        {
            componentListener.onPress = delegate(GameObject go, bool pressed)
            {
                if (pressed) { }
                else
                {
                    page--;
                    RefreshGrid();
                }
            };
        }
    }

    public void InitNextButton()
    {
        UIEventListener componentListener = UIEventListener.Get(nextButton);
        if (componentListener)
        {
            componentListener.onPress = delegate(GameObject go, bool pressed)
            {
                if (pressed) { }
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
        closeButton.GetComponentInChildren<UILabel>().text = Singleton<StringsFactory>.Instance.GetString("UI_CLOSE");
        UIEventListener componentListener = UIEventListener.Get(closeButton);
        if (componentListener)
        {
            componentListener.onClick = delegate(GameObject go)
            {
                // In portrait, the missions panel that Start hid is shown again before this panel
                // is removed.
                if (!gm.lansdscape)
                {
                    gm.viewManager.ShowMissionsPanel();
                }
                gm.viewManager.RemovePanel(gameObject);
            };
        }
    }
}
