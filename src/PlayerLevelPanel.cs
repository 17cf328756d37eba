/*
 * Fills a level-up summary window from the player manager, showing each stat at the previous and
 * the current level, and wires its OK button to remove the panel and then run the routine passed
 * to Init.
 */
using UnityEngine;

public class PlayerLevelPanel: MonoBehaviour
{
	public UIWidget windowBG;
	public UILabel	titleLabel;
	public UILabel levelLabel;
	public UILabel levelValue;
	public UILabel	energyLabel;
	public UILabel  energyValue;
	public UILabel		tapLabel;
	public UILabel		tapValue;
	public UILabel		hpLabel;
	public UILabel		hpValue;
	public UILabel  nextExp;
	public GameObject confirmButton;

	public void Init(VoidDelegate postRoutine)
	{
		PlayerManager pm = GameManager.Instance.playerManager;
		titleLabel.text = StringsFactory.Instance.GetString("UI_LEVEL_UP");
		levelLabel.text = StringsFactory.Instance.GetString("UI_LEVEL");
		// Assumes the level has just risen by one, so level 5 reads "4 → 5"; energy, tap and HP
		// below use the same pair of levels through MathUtil.
		levelValue.text = (pm.level - 1).ToString() + " → " + pm.level.ToString();
		energyLabel.text = StringsFactory.Instance.GetString("UI_ENERGY");
		energyValue.text = MathUtil.GetPlayerEnergy(pm.level - 1).ToString() + " → " + MathUtil.GetPlayerEnergy(pm.level).ToString();
		tapLabel.text = StringsFactory.Instance.GetString("UI_TAP");
		tapValue.text = MathUtil.GetPlayerTap(pm.level - 1).ToString() + " → " + MathUtil.GetPlayerTap(pm.level).ToString();
		hpLabel.text = StringsFactory.Instance.GetString("UI_HP");
		hpValue.text = MathUtil.GetPlayerHp(pm.level - 1).ToString() + " → " + MathUtil.GetPlayerHp(pm.level).ToString();
		// Experience still needed is the requirement MathUtil gives for the current level minus
		// the levelExp already earned toward it.
		nextExp.text = StringsFactory.Instance.GetString("UI_NEXT_LEVEL") + ": " + (MathUtil.GetPlayerExpReq(pm.level) - pm.levelExp).ToString();

		confirmButton.transform.Find("Label").GetComponent<UILabel>().text = StringsFactory.Instance.GetString("UI_OK");
		UIEventListener confirmButtonListener = UIEventListener.Get(confirmButton);
		if (confirmButtonListener)
		{
			// Acts on release only, and postRoutine is invoked without a null check, so callers
			// must supply one.
			confirmButtonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if (pressed)
					return;

				GameManager.Instance.viewManager.RemovePanel(gameObject);
				postRoutine();
			};
		}
	}
}
