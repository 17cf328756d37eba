/*
 * Shows one hero's profile: a Spine preview, stats, level progress, skill, three equipment slots
 * and an evolve action. Init stores the hero, builds the equipment and evolve buttons, then fills
 * the preview and labels, and can play a short exp bar animation that may level the hero up. Start
 * hides the missions panel and the right popup. The confirm button shows them again, runs the
 * caller's routine and removes the panel. The evolve and equipment buttons open other panels for
 * this hero.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class HeroProfilePanel : MonoBehaviour
{
    public GameObject windowBG;
    public SkeletonAnimation spineAnim;
    public Transform groundRing;

    public UILabel nameValue;
    public UILabel descriptionValue;

    public UILabel levelValue;
    public UILabel levelExpValue;

    public UILabel tapValue;
    public UILabel hpValue;
    public UILabel damageValue;

    public UILabel skillLabel;
    public UILabel skillName;
    public UISprite skillIcon;

    public UIProgressBar expProgress;

    public GameObject confirmButton;
    public GameObject evolveButton;

    public List<UIButton> equipButtons;

    public GameObject itemPopupPrefab;

    /// <summary>
    /// Hero shown here; every method after Init reads it, so Init must come first.
    /// </summary>
    private PartyMember member;

    private void Start()
    {
        HideUI();
    }

    public void Init(PartyMember member, bool animate = false)
    {
        GoogleAnalyticsHelper.ViewHeroEvent();

        this.member = member;

        InitEquipButtons();
        InitEvolveButton();

        SkeletonDataAsset skeleton = PartyFactory.Instance.GetSkeleton(this.member.spineAnim);

        spineAnim.skeletonDataAsset = skeleton;

        // The skin falls back from the hero's own to "player" to "default", taking the first one
        // the skeleton data has.
        if(skeleton.GetSkeletonData(true).FindSkin(this.member.skin) != null)
        {
            spineAnim.initialSkinName = this.member.skin;
        }
        else if(skeleton.GetSkeletonData(true).FindSkin("player") != null)
        {
            spineAnim.initialSkinName = "player";
        }
        else
        {
            spineAnim.initialSkinName = "default";
        }
        
        // Reset applies the new data asset and skin before the looping idle animation starts on
        // track 0.
        spineAnim.Reset();
        spineAnim.state.SetAnimation(0, "idle", true);

        groundRing.position = spineAnim.transform.position + new Vector3(0f, 0.1f, 0f);

        nameValue.text = StringsFactory.Instance.GetString(this.member.name);
        descriptionValue.text = this.member.description;

        skillLabel.text = StringsFactory.Instance.GetString("UI_SKILL");
        skillName.text = StringsFactory.Instance.GetString(this.member.activeSkill.name + "_NAME");

        UISpriteData iconData = skillIcon.atlas.GetSprite(this.member.activeSkill.spriteName);
        // The skill sprite is set only when the atlas has it; otherwise the icon keeps its current
        // sprite.
        if(iconData != null)
        {
            skillIcon.spriteName = this.member.activeSkill.spriteName;
        }

        UpdateStats();

        // The bar animates only below max level; at max the stats are simply shown again.
        if(animate)
        {
            if(this.member.level < this.member.maxLevel)
            {
                AnimateProgress();
            }
            else
            {
                UpdateStats();
            }
        }
    }

    public void UpdateStats()
    {
        levelValue.text = StringsFactory.Instance.GetString("UI_LEVEL") + " " + member.level.ToString();
        hpValue.text = MathUtil.GetNumericString(member.maxHp);
        tapValue.text = MathUtil.GetNumericString(member.tapDamage);
        damageValue.text = MathUtil.GetNumericString(member.GetCurrentDPS());

        // At max level the label shows the max text and the bar is empty instead of showing a
        // ratio.
        if(member.level == member.maxLevel)
        {
            levelExpValue.text = StringsFactory.Instance.GetString("UI_MAX");
            expProgress.value = 0f;
        }
        else
        {
            levelExpValue.text = MathUtil.GetNumericString(member.levelExp) + " / " + MathUtil.GetNumericString(MathUtil.GetHeroLevelCost(member));
            expProgress.value = member.levelExp/MathUtil.GetHeroLevelCost(member);
        }
    }

    public void AnimateProgress()
    {
        // Confirm stays disabled during the tween, so the panel can't close mid-animation;
        // OnComplete enables it again.
        confirmButton.GetComponent<UIButton>().isEnabled = false;

        // The bar starts 50 exp short of the current value and fills to it over two seconds. For
        // example, 120 exp at a cost of 200 runs from 0.35 to 0.6.
        float startExp = member.levelExp - 50f;
        float levelCost = MathUtil.GetHeroLevelCost(member);

        expProgress.value = startExp/levelCost;

        DOTween.To(
        () => 
        {
            return expProgress.value;
        }, 
        (exp) => 
        {
            expProgress.value = exp;
        }, 
        member.levelExp/levelCost, 
        2.0f)
        .OnUpdate(() => 
        {
            // The label reads the bar back as exp, so it counts up along with the tween.
            levelExpValue.text = MathUtil.GetNumericString(expProgress.value*levelCost) + " / " + MathUtil.GetNumericString(levelCost);
        })
        .OnComplete(() => 
        {
            // Levels up once the exp reaches the cost.
            if(member.levelExp >= levelCost)
            {
                member.LevelUp();
                UpdateStats();
            }

            confirmButton.GetComponent<UIButton>().isEnabled = true;
        });
    }

    public void InitConfirmButton(VoidDelegate clickRoutine)
    {
        UIEventListener listener = UIEventListener.Get(confirmButton);

        if(listener)
        {
            listener.onClick = (GameObject go) =>
            {
                // The hidden UI comes back first, then the caller's routine runs, and the panel is
                // removed last.
                ShowUI();
                clickRoutine();
                GameManager.Instance.viewManager.RemovePanel(gameObject);
            };
        }
    }

    public void InitEvolveButton()
    {
        evolveButton.transform.Find("Label").GetComponent<UILabel>().text = StringsFactory.Instance.GetString("UI_EVOLVE");

        UIEventListener listener = UIEventListener.Get(evolveButton);
        if(listener)
        {
            listener.onPress = (go, pressed) => 
            {
                if(pressed)
                {
                }
                else
                {
                    GameObject crystalGo = Resources.Load("Prefabs/GUI/CrystalPanel") as GameObject;
                    GameObject newGo = GameManager.Instance.viewManager.AddPanel(crystalGo, false, false);

                    // The crystal panel gets the evolution target and this hero's bench index, and
                    // then the profile closes.
                    int index = GameManager.Instance.partyManager.GetBenchIndex(member.name);

                    CrystalPanel newPanel = newGo.GetComponent<CrystalPanel>();
                    newPanel.Init(member.evolution, null, 0, false, index);

                    GameManager.Instance.viewManager.RemovePanel(gameObject);
                }
            };
        }

        if(string.IsNullOrEmpty(member.evolution))
        {
            NGUITools.SetActiveSelf(evolveButton, false);
        }
        else
        {
            NGUITools.SetActiveSelf(evolveButton, true);
            // Evolving needs an evolution target and all three equipment slots filled.
            evolveButton.GetComponent<UIButton>().isEnabled = member.GetEquipmentCount() == 3;
        }
    }

    public void ShowUI()
    {
        ViewManager vm = GameManager.Instance.viewManager;

        vm.ShowMissionsPanel();
        NGUITools.SetActiveSelf(vm.rightPopupPanel.baseObject, true);
    }

    public void HideUI()
    {
        ViewManager vm = GameManager.Instance.viewManager;

        vm.HideMissionsPanel();
        NGUITools.SetActiveSelf(vm.rightPopupPanel.baseObject, false);
    }

    public void InitEquipButtons()
    {
        // Slots 0 to 2 are built, so equipments must hold at least three entries.
        for(int i = 0; i < 3; i++)
        {
            SetEquipButton(i, member.equipments[i] != null);
        }
    }

    public void SetEquipButton(int index, bool hasEquipment)
    {
        Transform notif = equipButtons[index].transform.Find("Notif");

        // Any icon left from an earlier call is destroyed, so repeated calls don't stack icons.
        Transform prevIcon = equipButtons[index].transform.Find("Icon");
        if(prevIcon != null)
        {
            NGUITools.Destroy(prevIcon.gameObject);
        }

        // A slot beyond equipmentSlots has no type, and a slot with no type carries tier -1.
        string type = index < member.equipmentSlots.Count ? member.equipmentSlots[index].Key : null;
        float tier = string.IsNullOrEmpty(type) ? -1 : member.equipmentSlots[index].Value;

        if(hasEquipment)
        {
            // A filled slot loses its plus marker, gets the item's icon, hides its notice and
            // disables its button.
            Transform plus = equipButtons[index].transform.Find("Plus");
            if(plus != null)
            {
                NGUITools.Destroy(plus.gameObject);
            }

            string iconName = member.equipments[index].spriteName;
            GameObject icon = ItemFactory.Instance.AddIcon(iconName, equipButtons[index].gameObject, 0.7f, 0.7f);
            // Naming the icon lets the next call find and replace it.
            icon.name = "Icon";

            NGUITools.SetActiveSelf(notif.gameObject, false);

            equipButtons[index].isEnabled = false;
        }
        else
        {
            // The notice shows when the inventory holds equipment that fits this slot.
            NGUITools.SetActiveSelf(notif.gameObject, CanEquip(type, tier));

            GameObject icon = null;
            if(string.IsNullOrEmpty(type))
            {
                icon = ItemFactory.Instance.AddIcon("Default", equipButtons[index].gameObject, 0.7f, 0.7f);
            }
            else
            {
                string iconName = IconSpriteManager.Instance.GetSprite(type);
                icon = ItemFactory.Instance.AddIcon(iconName, equipButtons[index].gameObject, 0.7f, 0.7f);
            }

            icon.name = "Icon";

            // Empty slots show a gray icon, tinting both the widget and every child sprite.
            icon.GetComponent<UIWidget>().color = Color.gray;

            UISprite[] sprites = icon.GetComponentsInChildren<UISprite>();
            foreach(UISprite s in sprites)
            {
                s.color = Color.gray;
            }

            UIEventListener listener = UIEventListener.Get(equipButtons[index].gameObject);
            if(listener)
            {
                listener.onPress = (GameObject go, bool pressed) => 
                    {
                        if(pressed)
                        {
                        }
                        else
                        {
                            // Releasing an empty slot opens the item popup with this hero, this
                            // panel, the slot index, and the slot's type and tier.
                            GameObject window = GameManager.Instance.viewManager.AddPanel(itemPopupPrefab, false, false);
                            ItemPopupPanel cp = window.GetComponent<ItemPopupPanel>();
                            cp.Init(member, this, index, type, tier);
                        }
                    };
            }
        }
    }

    public bool CanEquip(string type, float tier)
    {
        List<InventoryItem> items = GameManager.Instance.playerManager.items;

        for(int i = 0; i < items.Count; i++)
        {
            if(items[i] is Equipment)
            {
                Equipment equipment = (Equipment) items[i];

                // && binds tighter than ||. A slot with no type accepts any equipment; otherwise
                // the type must match and the tier must reach the slot's. For example, a tier 3
                // item fits a tier 2 slot of its type.
                if(string.IsNullOrEmpty(type) || equipment.equipType == type &&
                   equipment.tier >= tier)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
