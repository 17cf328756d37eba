/*
 * Runs one row of a level-up list for a single party hero. Init fills the labels and wires a boost
 * button and a remove button. Their release handlers change the hero through PartyMember and the
 * player and party managers, refresh the shared party view, and ask the owning LevelUpPanel to
 * redraw its rows. RefreshStat re-reads the hero's numbers and decides whether boosting is
 * affordable. Update keeps removal locked while HeroGridPanel.summonCount shows a summon still
 * pending.
 */
using UnityEngine;

public class HeroEntry : MonoBehaviour 
{
    public UILabel heroName;
    public UILabel tapValue;
    public UILabel battleValue;
    public UILabel skill;
    public UILabel boost;

    public UISprite icon;

    public UILabel boostLabel;
    
    public GameObject boostButton;
    public GameObject removeButton;

    /// <summary>
    /// Hero this row shows, set by Init, so RefreshStat must not run before Init.
    /// </summary>
    private PartyMember member;

    public void Init(PartyMember member, LevelUpPanel parent)
    {
        GameManager gm = GameManager.Instance;

        this.member = member;

        heroName.text = StringsFactory.Instance.GetString(this.member.name);
        icon.spriteName = member.icon;
        skill.text = StringsFactory.Instance.GetString(this.member.activeSkill.name + "_NAME");
        removeButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_REMOVE");

        RefreshStat();

        UIEventListener listener = UIEventListener.Get(boostButton);

        if(listener)
        {
            // Acts on release only. After the boost rises, mission DPS is recomputed before the
            // party view and the sibling rows are refreshed, so they show the new values.
            listener.onPress = (GameObject go, bool pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
                    this.member.IncreaseBoost();

                    gm.playerManager.UpdateMissionDps();

                    PartyView pv = gm.viewManager.partyView;
                    pv.RefreshExp(0f);
                    pv.RefreshPartyStats();

                    parent.RefreshEntries();
                }
            };
        }

        UIButton button = removeButton.GetComponent<UIButton>();
        button.SetState(UIButtonColor.State.Normal, true);

        listener = UIEventListener.Get(removeButton);

        if(listener)
        {
            listener.onPress = (GameObject go, bool pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
                    float refund = 0f;
                    // With boost above one, the boost is lowered a step first, so the refund is
                    // the boost cost read at the lowered value. For example, boost 3 refunds the
                    // cost computed at boost 2. Otherwise the summon cost is refunded.
                    if(this.member.boost > 1)
                    {
                        this.member.boost--;
                        refund = MathUtil.GetHeroBoostCost(this.member);
                    }
                    else
                    {
                        refund = MathUtil.GetHeroSummonCost(this.member);
                    }

                    // Spent exp comes back as it was paid: no boost multiplier, no mission gain.
                    gm.playerManager.SpendExp(-refund);
                    gm.partyManager.RemoveMember(this.member.viewReference);

                    gm.viewManager.partyView.RefreshExp(0f);
                    gm.viewManager.partyView.RefreshPartyStats();
                    gm.viewManager.partyView.Refresh();

                    gm.viewManager.SetupParty();

                    // All rows are rebuilt rather than refreshed, since the removed hero's row has
                    // to leave the list.
                    parent.ClearEntries();
                    parent.PopulateEntries();
                }
            };
        }
    }

    private void Update()
    {
        // Checked every frame: removal stays disabled while any call started from the hero grid
        // has not yet reached its effect callback.
        removeButton.GetComponent<UIButton>().isEnabled = HeroGridPanel.summonCount == 0;
    }

    public void RefreshStat()
    {
        tapValue.text = MathUtil.GetNumericString(member.tapDamage);
        battleValue.text = MathUtil.GetNumericString(member.GetCurrentDPS());

        NGUITools.SetActiveSelf(boostButton, true);

        boostLabel.text = StringsFactory.Instance.GetString("UI_ADD_BOOST");
        boost.text = string.Empty + MathUtil.GetNumericString(member.boostExp);

        // Boosting is allowed only when the hero's boost price is no more than the player's boost
        // exp, and the enabled state also gets a green default color.
        if(member.boostExp > GameManager.Instance.playerManager.boostExp)
        {
            boostButton.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            UIButton boostButtonTemp = boostButton.GetComponent<UIButton>();

            boostButtonTemp.isEnabled = true;
            boostButtonTemp.defaultColor = Color.green;
            boostButtonTemp.UpdateColor(true);
        }
    }
}
