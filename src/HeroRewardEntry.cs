/*
 * Shows one hero's reward row and animates an exp gain on it, replaying level-ups as the bar
 * fills. Animate rewinds the hero's stored level and exp by the reward. A two-second tween then
 * feeds the reward back in step by step, and UpdateExpProgress draws each state.
 */
using UnityEngine;
using DG.Tweening;

public class HeroRewardEntry : MonoBehaviour
{
    public UISprite icon;
    public UILabel nameValue;
    public UILabel levelValue;
    public UIProgressBar expProgress;
    public UILabel expValue;

    private PartyMember member;

    public void Init(PartyMember member)
    {
        this.member = member;

        nameValue.text = member.name;
        icon.spriteName = member.icon;

        UpdateExpProgress(this.member.level, this.member.levelExp, MathUtil.GetHeroLevelCost(this.member));
    }

    public void Animate(float exp, VoidDelegate postRoutine)
    {
        int level = member.level;
        float levelExp = member.levelExp - exp;
        float cost = MathUtil.GetHeroLevelCost(member);

        // If the reward crossed a level, the start is one level lower with half the cost. For
        // example, level 5 with 30 exp at cost 400 after a reward of 80 starts at level 4 with 150
        // of 200.
        if(levelExp < 0)
        {
            level--;
            cost /= 2;
            levelExp = cost + levelExp;
        }
        else if(level == member.maxLevel)
        {
            // At max level the row shows max and returns without a tween, so postRoutine is not
            // called on this path.
            UpdateExpProgress(level, 0, 0);
            return;
        }

        UpdateExpProgress(level, levelExp, cost);

        float total = exp;

        DOTween.To(
        () => 
        {
            return exp;
        }, 
        (e) => 
        {
            exp = e;
        }, 
        0, 
        2.0f)
        .OnUpdate(() => 
        {
            // Adds only what the tween removed since the last update. Continuing the example, 50
            // more exp brings the bar to 200, giving level 5 with 0 of 400. At most one level is
            // taken per update.
            levelExp += total - exp;

            total = exp;

            if(levelExp >= cost)
            {
                level++;
                levelExp -= cost;
                cost *= 2;
            }
            
            UpdateExpProgress(level, levelExp, cost);
        })
        .OnComplete(() => 
        {
            // Applies the last step so the row ends on the stored state, then runs postRoutine if
            // one is given.
            levelExp += total - exp;

            total = exp;

            if(levelExp >= cost)
            {
                level++;
                levelExp -= cost;
                cost *= 2;
            }

            UpdateExpProgress(level, levelExp, cost);

            if(postRoutine != null)
            {
                postRoutine();
            }
        });
    }

    public void UpdateExpProgress(int level, float levelExp, float cost)
    {
        // The level passed in, not the hero's stored level, decides between the max text and the
        // ratio.
        if(level == member.maxLevel)
        {
            levelValue.text = StringsFactory.Instance.GetString("UI_LEVEL") + " " + member.maxLevel.ToString();
            expProgress.value = 0;
            expValue.text = StringsFactory.Instance.GetString("UI_MAX");
        }
        else
        {
            levelValue.text = StringsFactory.Instance.GetString("UI_LEVEL") + " " + level.ToString();
            expProgress.value = levelExp/cost;
            expValue.text = MathUtil.GetNumericString(levelExp) + " / " + MathUtil.GetNumericString(cost);
        }
    }
}
