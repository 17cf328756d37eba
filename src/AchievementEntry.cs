/*
 * Fills one achievement row: Init writes the localized name and description, shows a check or
 * cross icon for each goal, hides the spare icons, then calls InitClaimButton. The claim button's
 * press handler claims the pending reward and calls Init again on the same achievement, so the
 * whole row redraws from the achievement's new state. InitClaimButton reads the achievement that
 * Init stores, so Init must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementEntry : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public List<UISprite> goalIcons;
    public GameObject claimButton;

    private GameAchievement achievement;

    public void Init(GameAchievement achievement)
    {
        this.achievement = achievement;
        nameLabel.text = Singleton<StringsFactory>.Instance.GetString(achievement.name + "_NAME");

        // A claimIndex of -1 means no reward is waiting. The description then uses the goal just
        // before currentGoal when the achievement is complete, and currentGoal otherwise, so
        // goals[claimIndex] can fill in "%c".
        int claimIndex = achievement.GetClaimIndex();
        if (claimIndex == -1)
        {
            if (achievement.IsComplete())
            {
                claimIndex = achievement.currentGoal - 1;
            }
            else
            {
                claimIndex = achievement.currentGoal;
            }
        }
        descLabel.text = Singleton<StringsFactory>.Instance.GetString(achievement.name + "_DESC").Replace("%c", achievement.goals[claimIndex].ToString());

        // goalIcons is a pool that must hold at least goals.Count icons. The first goals.Count
        // icons are shown and coloured, and ctr ends at goals.Count so the second loop hides the
        // rest: with 3 goals and 5 icons, icons 3 and 4 are hidden.
        int ctr = 0;
        for (int i = 0; i < achievement.goals.Count; i++)
        {
            NGUITools.SetActiveSelf(goalIcons[i].gameObject, true);
            if (achievement.done[i] == true)
            {
                goalIcons[i].spriteName = "grey_checkmarkGrey";
                goalIcons[i].color = Color.green;
            }
            else
            {
                goalIcons[i].spriteName = "grey_crossGrey";
                goalIcons[i].color = Color.red;
            }
            ctr++;
        }
        for (int i = ctr; i < goalIcons.Count; i++)
        {
            NGUITools.SetActiveSelf(goalIcons[i].gameObject, false);
        }

        InitClaimButton();
    }

    /// <summary>
    /// A complete achievement with nothing to claim gets a disabled "complete" button. Otherwise
    /// the label shows the reward of the pending goal; when nothing is pending yet it shows
    /// currentGoal's reward and the button is disabled.
    /// </summary>
    public void InitClaimButton()
    {
        UILabel labelComp = claimButton.GetComponentInChildren<UILabel>();
        UIButton buttonComp = claimButton.GetComponent<UIButton>();
        int claimIndex = achievement.GetClaimIndex();
        if (achievement.IsComplete() && claimIndex == -1)
        {
            buttonComp.isEnabled = false;
            labelComp.text = Singleton<StringsFactory>.Instance.GetString("UI_COMPLETE");
        }
        else
        {
            if (claimIndex == -1)
            {
                buttonComp.isEnabled = false;
                claimIndex = achievement.currentGoal;
            }
            else
            {
                buttonComp.isEnabled = true;
                buttonComp.defaultColor = Color.white;
                buttonComp.UpdateColor(true);
            }

            labelComp.text = Singleton<StringsFactory>.Instance.GetString("UI_CLAIM");

            string resourceName = achievement.resourceNames[claimIndex];
            // Boost and Gold map to their own string keys; any other resource name is used
            // directly as a string key.
            if (resourceName == "Boost")
            {
                resourceName = Singleton<StringsFactory>.Instance.GetString("UI_BOOST_EXP");
            }
            else if (resourceName == "Gold")
            {
                resourceName = Singleton<StringsFactory>.Instance.GetString("UI_GOLD");
            }
            else
            {
                resourceName = Singleton<StringsFactory>.Instance.GetString(resourceName);
            }
            labelComp.text += "\n" + achievement.resourceCounts[claimIndex].ToString() + " " + resourceName;

            UIEventListener listener = UIEventListener.Get(claimButton);
            if (listener)
            {
                // Assigning onPress, rather than adding to it, replaces the handler set by an
                // earlier Init, so repeated redraws don't stack claims. The claim fires on release
                // only.
                listener.onPress = delegate(GameObject go, bool pressed)
                {
                    if (pressed) { }
                    else 
                    {
                        achievement.ClaimResource();
                        Init(achievement);
                    }
                };
            }
        }
    }
}
