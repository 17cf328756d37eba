/*
 * Runs a tap-to-break crystal minigame that ends by paying a summon's cost and awarding a hero.
 * Init stores the summon request, spawns the crystal view and hides the surrounding UI. In Update,
 * each click that is not over the close button calls ResolveTap. ResolveTap lowers health and
 * moves step through seven stages of cracks, glows and charge colour. The last stage starts
 * ExplodeCrystal, which plays the finale and then calls Close, UseResource and SummonHero in that
 * order. The close button instead leaves without paying or summoning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CrystalPanel : MonoBehaviour
{
    public UILabel breakLabel;
    public GameObject closeButton;
    public GameObject crystalPrefab;
    private GameObject crystalView;
    private CrystalMembers crystal;

    private ViewManager vm;
    private PlayerManager pm;

    private float currHealth;
    private float maxHealth;
    private string summonName;
    private int benchIndex;

    private bool buttonHovered;

    private Dictionary<string, int> resources;
    private int goldCost;

    private bool groupMode;
    /// <summary>
    /// Pool of crack animation names 1 to 7. CrackCrystal draws from it without repeats, and the
    /// seven stages use up the pool exactly.
    /// </summary>
    private List<int> cracks = new List<int>();

    //0 = full hp
    //1 = 90%
    //2 = 70%
    //3 = 50%
    //4 = 30%
    //5 = 10%
    //6 = ?%
    //7 = shattered = 0%
    private int step;


    /// <summary>
    /// Must be called right after the panel is created, because Update and ResolveTap use the
    /// crystal and managers set here. A benchIndex of -1 means no bench member is removed when the
    /// hero is given.
    /// </summary>
    public void Init(string summonName, Dictionary<string, int> resources, int goldCost , bool groupMode = true, int benchIndex = -1)
    {
        this.buttonHovered = false;
        this.summonName = summonName;
        this.resources = resources;
        this.goldCost = goldCost;
        this.groupMode = groupMode;
        this.benchIndex = benchIndex;
        // With 25 health and 1 taken per counted tap, the crystal breaks on the 25th tap.
        this.maxHealth = 25f;
        this.currHealth = maxHealth;
        this.vm = Singleton<GameManager>.Instance.viewManager;
        this.pm = Singleton<GameManager>.Instance.playerManager;

        breakLabel.text = Singleton<StringsFactory>.Instance.GetString("MSG_BREAK_CRYSTAL");

        // The offset is added to the camera position in world space, not along the camera's facing
        // direction.
        Vector3 pos = Camera.main.transform.position + new Vector3(0, 0, 5);
        crystalView = Instantiate(crystalPrefab, pos, Quaternion.identity) as GameObject;
        crystal = crystalView.GetComponent<CrystalMembers>();
        CrystalCharge(new Color(1f, 1f, 1f, 0.5f), 0.5f);

        for ( int i = 1; i <= 7; i++ )
        {
            cracks.Add(i);
        }

        InitCloseButton();
        HideUI();
    }

    public void InitCloseButton()
    {
        UIEventListener listener = UIEventListener.Get(closeButton);
        if (listener)
        {
            listener.onPress = delegate (GameObject go, bool pressed)
            {
                if (pressed)
                {
                    //mousedown
                }
                else
                {
                    //mouseup
                    Close();
                    vm.ShowSummonPanel();
                }
            };

            listener.onHover = delegate (GameObject go, bool hovered)
            {
                // The hover state lets Update ignore clicks that land on the close button.
                buttonHovered = hovered;
            };
        }
    }

    void Update()
    {
        // A sound plays on every such click, even after step reaches 7. Only the stage logic stops
        // there.
        if (Input.GetMouseButtonDown(0) && !this.buttonHovered)
        {
            // Integer Random.Range excludes its upper bound, so random is 0, 1 or 2 and exactly
            // one sound plays.
            int random = Random.Range(0, 3);
            if (random == 0)
            {
                SFXManager.Instance.Play("Crystal1", 1f);
            }
            if (random == 1)
            {
                SFXManager.Instance.Play("Crystal2", 1f);
            }
            if (random == 2)
            {
                SFXManager.Instance.Play("Crystal3", 1f);
            }

            if (step < 7)
            {
                ResolveTap();
            }
        }
    }

    /// <summary>
    /// At most one stage advances per tap, because each branch also requires the current step. With
    /// 25 health the stages advance at taps 1 (health 24), 3 (22), 8 (17), 13 (12), 18 (7), 23 (2)
    /// and 25 (0). Every other tap only shakes the crystal.
    /// </summary>
    private void ResolveTap()
    {
        currHealth--;
        if (currHealth > maxHealth * 0.9f && step == 0)
        {
            CrackCrystal();
            CrystalCharge(new Color(1f, 1f, 1f, 0.6f), .65f);
            step++;
        }
        else if (currHealth <= maxHealth * 0.9f && step == 1)
        {
            CrackCrystal();
            crystal.glow1.SetActive(true);
            step++;
        }
        else if (currHealth <= maxHealth * 0.7f && step == 2)
        {
            CrackCrystal();
            CrystalCharge(new Color(1f, 1f, 1f, 0.7f), 0.8f);
            step++;
        }
        else if (currHealth <= maxHealth * 0.5f && step == 3)
        {
            CrackCrystal();
            crystal.glow2.SetActive(true);
            step++;
        }
        else if (currHealth <= maxHealth * 0.3f && step == 4)
        {
            CrackCrystal();
            CrystalCharge(new Color(1f, 1f, 1f, 0.8f), .95f);
            step++;
        }
        else if (currHealth <= maxHealth * 0.1f && step == 5)
        {
            CrackCrystal();
            crystal.glow3.SetActive(true);
            step++;
        }
        else if (currHealth <= 0 && step == 6)
        {
            CrackCrystal();
            StartCoroutine("ExplodeCrystal");
            CrystalCharge(new Color(1f, 1f, 1f, 0.9f), 1.15f);
            step++;
            // The final tap returns before ShakeCrystal. ExplodeCrystal starts its own five-second
            // shake instead.
            return;
        }
        ShakeCrystal();
    }

    void CrystalCharge (Color newCol, float newSpeed)
    {
        // Across the stages the alpha and animation speed rise, from 0.5 at Init to 1.75 in the
        // finale.
        crystal.crystalCharge.skeleton.SetColor(newCol);
        crystal.crystalCharge.timeScale = (newSpeed);
    }

    private void ShakeCrystal() //adds impact to tap
    {
        crystalView.transform.DOShakePosition(0.2f, 0.75f, 500, 100, false);
    }

    private void CrackCrystal()
    {
        // The count check keeps a call made after the pool is empty from indexing the empty list.
        if (cracks.Count > 0)
        {
            int random = Random.Range(0, cracks.Count);
            crystal.crystalCrack.AnimationName = cracks[random].ToString();
            cracks.RemoveAt(random);
        }
    }

    IEnumerator ExplodeCrystal() //5s total
    {
        crystalView.transform.DOShakePosition(5f, 0.75f, 500, 100, false); 
        crystal.crystalCrack.AnimationName = "full";
        yield return new WaitForSeconds(1.5f);

        crystal.glow4.SetActive(true);
        CrystalCharge(new Color(1f, 1f, 1f, 1f), 1.35f);
        yield return new WaitForSeconds(1.5f);

        crystal.glow5.SetActive(true);
        CrystalCharge(new Color(1f, 1f, 1f, 1f), 1.75f);
        yield return new WaitForSeconds(1f);

        crystal.whiteout.gameObject.SetActive(true);
        float whiteAlpha = 0f;
        // whiteAlpha only drives the timing. The one-second tween's OnUpdate grows the whiteout by
        // one unit in x and y per update, so its final size depends on the frame count.
        DOTween.To(() => whiteAlpha, n => whiteAlpha = n, 1f, 1f).OnUpdate(
            () => {
                crystal.whiteout.scale += new Vector3(1f, 1f, 0f);
            });
        yield return new WaitForSeconds(1f);

        // Close runs before the rewards, so the missions panel and popup are restored before the
        // hero profile panel is added.
        Close();
        UseResource();
        SummonHero();
    }

    private void SummonHero() //shows the summoned hero's profile
    {
        // Closing the profile returns to the summon panel.
        VoidDelegate profileClose = delegate()
        {
            Singleton<GameManager>.Instance.viewManager.ShowSummonPanel();
        };

        PartyMember rewardMember = null;

        // giving heroes
        if (benchIndex != -1)
        {
            Singleton<GameManager>.Instance.partyManager.RemoveMemberFromBench(benchIndex);
        }

        //member summoning from AP
        if (groupMode)
        {
            GoogleAnalyticsHelper.SummoningEvent(summonName);
            rewardMember = Singleton<PartyFactory>.Instance.SummonByGroup(summonName);
        }
        else
        {
            rewardMember = Singleton<PartyFactory>.Instance.GetPartyMember(summonName);
        }

        int existingMemIndex = Singleton<GameManager>.Instance.partyManager.GetBenchIndex(rewardMember.name);
        bool addExp = false;

        // A hero already on the bench is not added again. The existing one gets 50 experience and
        // is shown instead, and addExp tells the profile panel.
        if (existingMemIndex != -1)
        {
            Singleton<GameManager>.Instance.partyManager.memberBench[existingMemIndex].levelExp += 50;
            rewardMember = Singleton<GameManager>.Instance.partyManager.memberBench[existingMemIndex];
            addExp = true;
        }
        else
        {
            Singleton<GameManager>.Instance.partyManager.AddMemberToBench(rewardMember);
        }

        //profile panel
        GameObject profilePanelPrefab = Resources.Load("Prefabs/GUI/HeroProfilePanel") as GameObject;
        GameObject profilePanelObj = Singleton<GameManager>.Instance.viewManager.AddPanel(profilePanelPrefab, false, false);
        HeroProfilePanel profilePanel = profilePanelObj.GetComponent<HeroProfilePanel>();
        profilePanel.Init(rewardMember, addExp);
        profilePanel.InitConfirmButton(profileClose);
    }

    /// <summary>
    /// For example, a cost of 5 with 3 owned consumes 3, and owning none skips the call. A null
    /// dictionary skips straight to the gold charge.
    /// </summary>
    private void UseResource() // takes each summon resource, up to what the player owns
    {
        if (resources != null)
        {
            foreach (KeyValuePair<string, int> kvp in resources)
            {
                int playerResourceCount = pm.GetItemCount(kvp.Key);
                int resourceNeeded;

                if (kvp.Value > playerResourceCount)
                {
                    resourceNeeded = playerResourceCount;
                }
                else
                {
                    resourceNeeded = kvp.Value;
                }

                if (resourceNeeded > 0)
                {
                    pm.ConsumeItem(kvp.Key, resourceNeeded, true);
                }
            }

        }

        //everything consumes gold
        pm.UseResource("Gold", goldCost);
    }

    /// <summary>
    /// Shared by the close button and the finale. It restores the UI hidden by Init, destroys the
    /// separately created crystal view, then removes this panel.
    /// </summary>
    private void Close()
    {
        ShowUI();
        Destroy(crystalView);
        vm.RemovePanel(this.gameObject);
    }

    public void ShowUI()
    {
        vm.ShowMissionsPanel();
        NGUITools.SetActiveSelf(vm.rightPopupPanel.baseObject, true);
    }

    public void HideUI()
    {
        vm.HideMissionsPanel();
        NGUITools.SetActiveSelf(vm.rightPopupPanel.baseObject, false);
    }
}
