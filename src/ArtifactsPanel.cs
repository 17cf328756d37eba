/*
 * Pages the player's artifacts four at a time in a grid, keeping the first entry as a template and
 * cloning it for the rest of each page. The list is the player manager's own list object, so each
 * RefreshGrid sees artifacts gained since the panel started. RefreshGrid clears the clones, fills
 * the current page and enables only the paging buttons that lead to an existing page; prev and
 * next change page and redraw. In landscape the window is placed on the right with the close
 * button hidden; otherwise the missions panel is hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ArtifactsPanel : MonoBehaviour
{
    private const int GRID_COUNT = 4;

    public GameObject windowBG;
    public UIGrid grid;
    public GameObject prevButton;
    public GameObject nextButton;
    public GameObject closeButton;

    /// <summary>
    /// entries[0] is the template entry; the others are clones created for each page.
    /// </summary>
    public List<ArtifactEntry> entries;

    private int totalPage;
    private int page;
    List<Artifact> artifacts;
    GameManager gm;

    void Start()
    {
        gm = Singleton<GameManager>.Instance;
        // This holds a reference to the list, not a copy of it.
        artifacts = gm.playerManager.artifacts;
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
        }
	}

    public void ClearEntries()
    {
        // Clones are removed from index 1 so the template at index 0 survives.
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

        // With no artifacts there is nothing to show, so the template itself is destroyed and both
        // paging buttons are disabled.
        if (artifacts.Count == 0)
        {
            NGUITools.Destroy(entries[0].gameObject);
            prevButton.GetComponent<UIButton>().isEnabled = false;
            nextButton.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            // Ceiling division: 9 artifacts give 2 full pages plus 1 for the remainder, 3 pages in
            // all, and page 2 shows only index 8.
            totalPage = artifacts.Count / GRID_COUNT;
            if (artifacts.Count % GRID_COUNT > 0)
            {
                totalPage++;
            }

            int startIndex = GRID_COUNT * page;
            int endIndex = startIndex + GRID_COUNT;
            if (endIndex > artifacts.Count)
            {
                endIndex = artifacts.Count;
            }

            for (int i = startIndex; i < endIndex; i++)
            {
                // The first artifact on the page goes into the template; the rest go into fresh
                // clones, which entries tracks for the next clear.
                ArtifactEntry entryComp = entries[0];
                if (i > startIndex)
                {
                    GameObject entryObj = NGUITools.AddChild(grid.gameObject, entries[0].gameObject);
                    entryComp = entryObj.GetComponent<ArtifactEntry>();
                    entries.Add(entryComp);
                }

                entryComp.Init(artifacts[i]);
            }

            grid.repositionNow = true;

            // Both buttons are enabled and then disabled on the first and last page, which keeps
            // page between 0 and totalPage - 1 while only these buttons change it.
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

    /// <summary>
    /// Sets the localized close label. On click it restores the missions panel in portrait, then
    /// removes this panel.
    /// </summary>
    public void InitCloseButton()
    {
        closeButton.GetComponentInChildren<UILabel>().text = Singleton<StringsFactory>.Instance.GetString("UI_CLOSE");
        UIEventListener componentListener = UIEventListener.Get(closeButton);
        if (componentListener)
        {
            componentListener.onClick = delegate(GameObject go)
            {
                if (!gm.lansdscape)
                {
                    gm.viewManager.ShowMissionsPanel();
                }
                gm.viewManager.RemovePanel(gameObject);
            };
        }
    }
}
