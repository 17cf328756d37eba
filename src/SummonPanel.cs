/*
 * Builds the summon window, a grid of entries that each pair an item cost with a button delegate.
 * Each delegate either summons at once or offers to cover missing items with gold. Start fills the
 * grid with rune-based special hero entries: the first fills in the template tributeEntry itself,
 * and the rest are clones of it added as grid children. Start then lays out the grid and adjusts
 * the surrounding view for the screen orientation. The Init*Summon methods snapshot ownership and
 * the gold shortfall when an entry is built, and their delegates lead to SummonHero,
 * SummonSpecialHero, CreateArtifact or a CustomMessageBox.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Facebook.Unity.Example;
using UnityEngine;

public class SummonPanel : MonoBehaviour
{
    public UIWidget windowBG;
    public UIGrid grid;
    public TributeEntry tributeEntry;
    public UILabel goldLabel;
    public UILabel goldValue;
    public GameObject closeButton;
    public GameObject buyButton;
    /// <summary>
    /// Set in Start, and every Init method reads the inventory through it, so none of them may run
    /// before Start.
    /// </summary>
    private PlayerManager pm;

    void Start()
    {
        pm = GameManager.Instance.playerManager;

        InitCloseButton();

        // Passing false makes this entry fill in the template tributeEntry itself; each later call
        // clones the template as a new grid child.
        InitSpecialHeroSummon("Hopping Crow", "RUNE_HOPPING_CROW", 2, false);
        InitSpecialHeroSummon("Novisse", "RUNE_NOVISSE", 5);
        InitSpecialHeroSummon("Wadjet", "RUNE_WADJET", 10);
        InitSpecialHeroSummon("Spring Sentry", "RUNE_SPRING_SENTRY", 5);
        InitSpecialHeroSummon("Steropes", "RUNE_STEROPES", 15);

        // Lays out the entries added above, so it has to run after all of them.
        grid.Reposition();

        // In landscape the window is centred in the middle pane. In portrait the missions panel is
        // hidden instead, and the close button shows it again.
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.PlaceMid(windowBG.transform);
        }
        else
        {
            GameManager.Instance.viewManager.HideMissionsPanel();
        }
    }

    /// <summary>
    /// Fills the template tributeEntry itself with a summon costing 2 nature essence, without
    /// adding a grid child.
    /// </summary>
    public void InitMinorHeroSummon()
    {
        Dictionary<string, int> requirements = new Dictionary<string, int>();
        requirements.Add("ITEM_NATURE_ESSENCE", 2);

        // canUse and goldCost are computed once here and captured by the delegate. A later press
        // therefore acts on the inventory as it was when the entry was built, and goldCost prices
        // only the shortfall.
        bool canUse = true;
        int goldCost = GetGoldCost(requirements);

        foreach (KeyValuePair<string, int> item in requirements)
        {
            if (!pm.ItemExists(item.Key, item.Value))
            {
                canUse = false;
            }
        }

        VoidDelegate button = delegate ()
        {
            // min hero summon
            if (canUse)
            {
                SummonHero("Minor Hero Summon", requirements, goldCost);
            }
            else
            {
                // Yes routine of the conversion box. Gold is checked again at press time.
                // SummonHero gets removeParent false because showing the box has already removed
                // this panel.
                VoidDelegate tmp = delegate ()
                {
                    if (pm.GetResourceCount("Gold") >= goldCost)
                    {
                        SummonHero("Minor Hero Summon", requirements, goldCost, false);
                    }
                    else
                    {
                        // The OK button reopens the summon panel. removeParent is false because
                        // this panel is already gone.
                        ShowErrorMessage(StringsFactory.Instance.GetString("MSG_NO_GOLD"), GameManager.Instance.viewManager.ShowSummonPanel, false);
                    }
                };

                // Cancelling reopens a summon panel, because this one was removed when the box
                // appeared.
                VoidDelegate tmp2 = delegate ()
                {
                    GameManager.Instance.viewManager.ShowSummonPanel();
                };

                // These keys are read by CustomMessageBox.Init(Hashtable); MSG_SHARD_CONVERT is
                // formatted with the gold price.
                Hashtable ht = new Hashtable();
                ht["message"] = StringsFactory.Instance.GetString("MSG_SHARD_CONVERT", new string[] { goldCost.ToString() });
                ht["yesButtonText"] = StringsFactory.Instance.GetString("UI_CONVERT");
                ht["yesPressRoutine"] = tmp;
                ht["noButtonText"] = StringsFactory.Instance.GetString("UI_CANCEL");
                ht["noPressRoutine"] = tmp2;

                // The default removeParent of true removes this panel before the player answers,
                // which is why the routines above pass false.
                ShowErrorMessage(ht);
            }
        };

        tributeEntry.Init(StringsFactory.Instance.GetString("UI_MINOR_HERO_SUMMON"), StringsFactory.Instance.GetString("UI_CALL"), requirements, button);
    }

    /// <summary>
    /// Follows the same flow as InitMinorHeroSummon, but with two item kinds and on a new grid
    /// child cloned from tributeEntry rather than on the template.
    /// </summary>
    public void InitHeroSummon()
    {
        Dictionary<string, int> requirements = new Dictionary<string, int>();
        requirements.Add("ITEM_NATURE_ESSENCE", 4);
        requirements.Add("ITEM_DEEP_ESSENCE", 2);

        bool canUse = true;
        int goldCost = GetGoldCost(requirements);

        foreach (KeyValuePair<string, int> item in requirements)
        {
            if (!pm.ItemExists(item.Key, item.Value))
            {
                canUse = false;
            }
        }

        VoidDelegate button = delegate ()
        {
            if (canUse)
            {
                SummonHero("Hero Summon", requirements, goldCost);
            }
            else
            {
                VoidDelegate tmp = delegate ()
                {
                    if (pm.GetResourceCount("Gold") >= goldCost)
                    {
                        SummonHero("Hero Summon", requirements, goldCost, false);
                    }
                    else
                    {
                        ShowErrorMessage(StringsFactory.Instance.GetString("MSG_NO_GOLD"), GameManager.Instance.viewManager.ShowSummonPanel, false);
                    }
                };

                VoidDelegate tmp2 = delegate ()
                {
                    GameManager.Instance.viewManager.ShowSummonPanel();
                };

                Hashtable ht = new Hashtable();
                ht["message"] = StringsFactory.Instance.GetString("MSG_SHARD_CONVERT", new string[] { goldCost.ToString() });
                ht["yesButtonText"] = StringsFactory.Instance.GetString("UI_CONVERT");
                ht["yesPressRoutine"] = tmp;
                ht["noButtonText"] = StringsFactory.Instance.GetString("UI_CANCEL");
                ht["noPressRoutine"] = tmp2;

                ShowErrorMessage(ht);
            }
        };

        // The clone gets its own Init, leaving the template's content as it was.
        GameObject entry = NGUITools.AddChild(grid.gameObject, tributeEntry.gameObject);
        TributeEntry entryParent = entry.GetComponent<TributeEntry>();
        entryParent.Init(StringsFactory.Instance.GetString("UI_HERO_SUMMON"), StringsFactory.Instance.GetString("UI_CALL"), requirements, button);
    }

    /// <summary>
    /// Unlike the hero summons, which pass requirements and goldCost on to CrystalPanel, this entry
    /// takes the resources itself through UseResource before calling CreateArtifact.
    /// </summary>
    public void InitMinorArtifactSummon()
    {
        Dictionary<string, int> requirements = new Dictionary<string, int>();
        requirements.Add("ITEM_NATURE_ESSENCE", 3);
        requirements.Add("ITEM_DEEP_ESSENCE", 1);

        VoidDelegate button;

        bool canUse = true;
        int goldCost = GetGoldCost(requirements);

        foreach (KeyValuePair<string, int> item in requirements)
        {
            if (!pm.ItemExists(item.Key, item.Value))
            {
                canUse = false;
            }
        }

        button = delegate ()
        {
            // min artifact summon
            if (canUse)
            {
                UseResource(requirements, goldCost);
                CreateArtifact();
            }
            else
            {
                VoidDelegate tmp = delegate ()
                {
                    if (pm.GetResourceCount("Gold") >= goldCost)
                    {
                        // The box has already removed this panel, so CreateArtifact is told not to
                        // remove it again.
                        UseResource(requirements, goldCost);
                        CreateArtifact(false);
                    }
                    else
                    {
                        ShowErrorMessage(StringsFactory.Instance.GetString("MSG_NO_GOLD"), GameManager.Instance.viewManager.ShowSummonPanel, false);
                    }
                };

                VoidDelegate tmp2 = delegate ()
                {
                    GameManager.Instance.viewManager.ShowSummonPanel();
                };

                Hashtable ht = new Hashtable();
                ht["message"] = StringsFactory.Instance.GetString("MSG_SHARD_CONVERT", new string[] { goldCost.ToString() });
                ht["yesButtonText"] = StringsFactory.Instance.GetString("UI_CONVERT");
                ht["yesPressRoutine"] = tmp;
                ht["noButtonText"] = StringsFactory.Instance.GetString("UI_CANCEL");
                ht["noPressRoutine"] = tmp2;

                ShowErrorMessage(ht);
            }
        };

        GameObject entry = NGUITools.AddChild(grid.gameObject, tributeEntry.gameObject);
        TributeEntry entryParent = entry.GetComponent<TributeEntry>();
        entryParent.Init(StringsFactory.Instance.GetString("UI_MINOR_ARTIFACT_SUMMON"), StringsFactory.Instance.GetString("UI_CALL"), requirements, button);
    }

    /// <summary>
    /// Builds an entry for a hero paid only in runes. There is no gold fallback, the button is
    /// disabled when the runes are short, and SummonSpecialHero is given a gold cost of 0. With
    /// instantiate false, the template entry itself is filled in.
    /// </summary>
    public void InitSpecialHeroSummon(string heroName, string itemName, int count, bool instantiate = true)
    {
        Dictionary<string, int> requirements = new Dictionary<string, int>();
        requirements.Add(itemName, count);

        bool canUse = true;
        foreach (KeyValuePair<string, int> item in requirements)
        {
            if (!pm.ItemExists(item.Key, item.Value))
            {
                canUse = false;
            }
        }

        VoidDelegate button = delegate ()
        {
            if (canUse)
            {
                SummonSpecialHero(heroName, requirements, 0);
            }
            else
            {
                // The rune's display name is looked up under itemName with a _NAME suffix and
                // inserted into MSG_NO_RUNE.
                string message = StringsFactory.Instance.GetString("MSG_NO_RUNE", new string[]{StringsFactory.Instance.GetString(itemName + "_NAME")});
                ShowErrorMessage(message, GameManager.Instance.viewManager.ShowSummonPanel,false);
            }
        };

        TributeEntry entryParent = tributeEntry;
        if (instantiate)
        {
            GameObject entry = NGUITools.AddChild(grid.gameObject, tributeEntry.gameObject);
            entryParent = entry.GetComponent<TributeEntry>();
        }

        entryParent.Init(StringsFactory.Instance.GetString("" + StringsFactory.Instance.GetString(heroName)), StringsFactory.Instance.GetString("UI_CALL"), requirements, button);
        // The enabled state comes from the same snapshot that the delegate captured.
        entryParent.button.GetComponent<UIButton>().isEnabled = canUse;
    }

    /// <summary>
    /// Prices only the shortfall. For each requirement above the owned count, it adds the item's
    /// per-unit goldCost times the missing amount. Example: needing 4 nature essence with 1 owned
    /// at 20 gold each adds 60. Items owned in full add nothing, and an empty dictionary gives 0.
    /// </summary>
    public int GetGoldCost(Dictionary<string, int> requirements)
    {
        int goldCost = 0;

        foreach (KeyValuePair<string, int> item in requirements)
        {
            int count = pm.GetItemCount(item.Key);

            if (item.Value > count)
            {
                goldCost += ItemFactory.Instance.GetItem(item.Key).goldCost * (item.Value - count);
            }
        }

        return goldCost;
    }

    /// <summary>
    /// Pairs with GetGoldCost. It consumes as many of each required item as are owned, up to the
    /// required amount, then charges goldCost in gold. Example: needing 3 with 1 owned consumes 1
    /// and leaves 2 to be paid for in gold. Items with none owned are skipped, so ConsumeItem is
    /// never called with 0.
    /// </summary>
    public void UseResource(Dictionary<string, int> requirements, float goldCost)
    {
        foreach (KeyValuePair<string, int> item in requirements)
        {
            int count = pm.GetItemCount(item.Key);
            int cost = item.Value > count ? count : item.Value;

            if (cost > 0)
            {
                pm.ConsumeItem(item.Key, cost);
            }
        }

        pm.UseResource("Gold", goldCost);
    }

    public void InitEntries()
    {
        goldLabel.text = StringsFactory.Instance.GetString("UI_GOLD");
        // The gold total is shown truncated to a whole number.
        goldValue.text = ((int)pm.GetResourceCount("Gold")).ToString();
    }

    /// <summary>
    /// Adds a minor-artifact item and opens ArtifactInfoPanel on it. removeParent is false when a
    /// message box has already closed this panel.
    /// </summary>
    public void CreateArtifact(bool removeParent = true)
    {
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.EmptyMidPane();
        }

        pm.AddItem(ItemFactory.Instance.MinorArtifactSummon());
        // Takes the last entry of pm.artifacts as the artifact that AddItem just added.
        Artifact artifact = pm.artifacts[pm.artifacts.Count - 1];
        GameObject obj = Resources.Load("Prefabs/GUI/ArtifactInfoPanel") as GameObject;
        GameObject panel = GameManager.Instance.viewManager.AddPanel(obj);
        ArtifactInfoPanel infoPanel = panel.GetComponent<ArtifactInfoPanel>();
        infoPanel.Init(artifact);

        if (removeParent)
        {
            GameManager.Instance.viewManager.RemovePanel(this.gameObject);
        }
    }

    /// <summary>
    /// Hands the summon to a CrystalPanel, passing the requirements and gold cost through
    /// unchanged. In landscape the middle pane is emptied first.
    /// </summary>
    public void SummonHero(string summonGroup, Dictionary<string, int> requirements, int goldCost, bool removeParent = true)
    {
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.EmptyMidPane();
        }

        GameObject obj = Resources.Load("Prefabs/GUI/CrystalPanel") as GameObject;
        GameObject crystal = GameManager.Instance.viewManager.AddPanel(obj, false, false);
        CrystalPanel crystalPanel = crystal.GetComponent<CrystalPanel>();
        crystalPanel.Init(summonGroup, requirements, goldCost);

        if (removeParent)
        {
            GameManager.Instance.viewManager.RemovePanel(this.gameObject);
        }
    }

    /// <summary>
    /// Same as SummonHero, except that CrystalPanel receives a hero name and an extra false
    /// argument.
    /// </summary>
    public void SummonSpecialHero(string heroName, Dictionary<string, int> requirements, int goldCost, bool removeParent = true)
    {
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.EmptyMidPane();
        }

        GameObject obj = Resources.Load("Prefabs/GUI/CrystalPanel") as GameObject;
        GameObject crystal = GameManager.Instance.viewManager.AddPanel(obj, false, false);
        CrystalPanel crystalPanel = crystal.GetComponent<CrystalPanel>();
        crystalPanel.Init(heroName, requirements, goldCost, false);

        if (removeParent)
        {
            GameManager.Instance.viewManager.RemovePanel(this.gameObject);
        }
    }

    /// <summary>
    /// Shows a single-button message whose OK runs postRoutine; the callers here use it to reopen
    /// the summon panel.
    /// </summary>
    public void ShowErrorMessage(string message, VoidDelegate postRoutine, bool removeParent = true)
    {
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.EmptyMidPane();
        }

        GameObject obj = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
        GameObject panel = GameManager.Instance.viewManager.AddPanel(obj);
        CustomMessageBox infoPanel = panel.GetComponent<CustomMessageBox>();
        infoPanel.PlaceMid();
        infoPanel.Init(message, StringsFactory.Instance.GetString("UI_OK"), postRoutine, false);

        if (removeParent)
        {
            GameManager.Instance.viewManager.RemovePanel(this.gameObject);
        }
    }

    /// <summary>
    /// Shows a two-button message described by the Hashtable keys that the summon delegates set.
    /// </summary>
    public void ShowErrorMessage(Hashtable ht, bool removeParent = true)
    {
        if (GameManager.Instance.lansdscape)
        {
            GameManager.Instance.viewManager.EmptyMidPane();
        }

        GameObject obj = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
        GameObject panel = GameManager.Instance.viewManager.AddPanel(obj);
        CustomMessageBox infoPanel = panel.GetComponent<CustomMessageBox>();
        infoPanel.PlaceMid();
        infoPanel.Init(ht);

        if (removeParent)
        {
            GameManager.Instance.viewManager.RemovePanel(this.gameObject);
        }
    }

    public void InitCloseButton()
    {
        UIEventListener listener = UIEventListener.Get(closeButton);
        if (listener)
        {
            listener.onClick = delegate (GameObject go)
            {
                GameManager gm = GameManager.Instance;
                // The close button re-enables the view manager's summon button. It then clears the
                // middle pane in landscape, or shows the missions panel again in portrait to match
                // what Start hid.
                gm.viewManager.summonButton.GetComponent<UIButton>().isEnabled = true;
                if (gm.lansdscape)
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
    /// Labels the buy button and makes a click open the gold purchase panel.
    /// </summary>
    public void InitBuyButton()
    {
        buyButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_BUY");

        UIEventListener listener = UIEventListener.Get(buyButton);
        if (listener)
        {
            listener.onClick = delegate (GameObject go)
            {
                GameManager.Instance.viewManager.ShowBuyGoldPanel();
            };
        }
    }
}
