/*
 * One row of the hero selection list, bound to a bench member by index. Init reads the member from
 * memberBench, fills localized labels and stats through RefreshStat, and wires the view button.
 * That button opens a hero profile for the member and destroys the parent selection panel.
 * RefreshAvatar is called separately by the panel after the grid is laid out.
 */
using UnityEngine;

public class HeroSelection : MonoBehaviour 
{
	public UILabel heroName;
	public UILabel tapLabel;
	public UILabel tapValue;
	public UILabel battleLabel;
	public UILabel battleValue;
	public UILabel skill;

	public UILabel levelValue;
	public UILabel levelExpValue;
	public UIProgressBar expProgress;

	public SpineSnapper spineSnapper;

	public GameObject viewButton;

	private int index;
	private PartyMember member;

	public void Init(int index, HeroSelectPanel parent)
	{
		this.index = index;

		PartyManager partyManager = GameManager.Instance.partyManager;
		// index must be within memberBench; the member captured here is what the view handler and
		// later refreshes use.
		member = partyManager.memberBench[this.index];

		heroName.text = StringsFactory.Instance.GetString(member.name);

		tapLabel.text = StringsFactory.Instance.GetString("UI_TAP");
		battleLabel.text = StringsFactory.Instance.GetString("UI_BATTLE");
		// Joins the localized skill label with the name found under the active skill's name plus
		// "_NAME".
		skill.text = StringsFactory.Instance.GetString("UI_SKILL") + " - " + StringsFactory.Instance.GetString(member.activeSkill.name + "_NAME");

		RefreshStat();

		UIEventListener listener = UIEventListener.Get(viewButton);
		
		if(listener)
		{
			// On release, this builds a callback that shows the hero panel and hands it to the
			// profile's confirm button. In landscape it empties the right pane first; after
			// opening the profile it destroys the whole selection panel.
			listener.onPress = delegate(GameObject go, bool pressed) 
			{   
				if(pressed)
					return;

				ViewManager vm = GameManager.Instance.viewManager;

				VoidDelegate action = new VoidDelegate(delegate(){
					vm.ShowHeroPanel();
				});
				
				if(GameManager.Instance.lansdscape)
					vm.EmptyRightPane();

				GameObject prefab = Resources.Load("Prefabs/GUI/HeroProfilePanel") as GameObject;
				GameObject panel = vm.AddPanel(prefab, false, true);

				HeroProfilePanel heroProfilePanel = panel.GetComponent<HeroProfilePanel>();

				heroProfilePanel.Init(member, false);
				heroProfilePanel.InitConfirmButton(action);

				NGUITools.Destroy(parent.gameObject);

			};
		}
	}

	public void RefreshStat()
	{
		tapValue.text = MathUtil.GetNumericString(member.tapDamage);

		battleValue.text = MathUtil.GetNumericString(member.GetCurrentDPS());

		levelValue.text = StringsFactory.Instance.GetString("UI_LEVEL") + " " + member.level.ToString();
		// Fills the bar with the member's current level experience as a fraction of the cost
		// MathUtil gives for the next level.
		expProgress.value = member.levelExp / MathUtil.GetHeroLevelCost(member);
		levelExpValue.text = MathUtil.GetNumericString(member.levelExp) + " / " + MathUtil.GetNumericString(MathUtil.GetHeroLevelCost(member));
		// Brings the experience text in front of the progress bar it overlaps.
		ViewManager.BringToFront(levelExpValue.gameObject, expProgress.gameObject, 10);

		UILabel viewLabel = viewButton.GetComponentInChildren<UILabel>();
		viewLabel.text = StringsFactory.Instance.GetString("UI_VIEW");
	}

	public void RefreshAvatar()
	{
		spineSnapper.Refresh(member.spineAnim, member.skin);
	}
}
