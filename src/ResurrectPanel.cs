/*
 * Offers a revive after the player dies, with a gold price, a 15-second countdown, and buttons to
 * pay or give up. Start caches the game manager before Init builds the buttons, then hides the
 * right popup and sets modal state. Close restores both and removes the panel, and giving up or
 * timing out also ends the mission.
 */
using UnityEngine;

public class ResurrectPanel: MonoBehaviour
{
	private const float CHOICE_DURATION = 15.0f;
	public UISprite 		WindowBG;
	public UILabel 			diedLabel;
	public UILabel 			goldLabel;
	public UILabel			timerLabel;
	public UILabel			timerValue;
	public GameObject		resurrectButton;
	public GameObject		giveUpButton;

	private GameManager		gm;
	private CountdownTimer	timer;

	private void Start()
	{
		gm = GameManager.Instance;
		if(gm.lansdscape)
			gm.viewManager.PlaceLeft(WindowBG.transform);
		Init();
		timer = new CountdownTimer(CHOICE_DURATION, true);
        NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, false);
		gm.viewManager.NotifyModal(true);
	}

	public void Init()
	{
		diedLabel.text = StringsFactory.Instance.GetString("MSG_DIED");
		// Without a current encounter the price is the mission's encounterHp divided by 10000 and
		// truncated, so 25000 costs 2 and 5000 would cost 0, which the next line raises to the
		// minimum of 1.
		int gold = gm.currentEncounter == null ? (int)(gm.currentMission.encounterHp / 10000.0f): MathUtil.GetEncounterGold(gm.currentEncounter);
		gold = gold == 0 ? 1 : gold;
		goldLabel.text = StringsFactory.Instance.GetString("MSG_RESURRECT", new string[] {gold.ToString()});
		timerLabel.text = StringsFactory.Instance.GetString("UI_TIME_LEFT");

		UILabel resurrectLabel = resurrectButton.GetComponentInChildren<UILabel>();
		resurrectLabel.text = StringsFactory.Instance.GetString("UI_RESURRECT") + " (" + gold.ToString() +")";
		UIEventListener resurrectListener = UIEventListener.Get(resurrectButton);
		if(resurrectListener)
		{
			resurrectListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
                // Paying revives every party member, readies each for combat when battle mode is
                // on, and heals the player by a quarter of max HP.
                gm.playerManager.UseResource("Gold", gold);
                foreach(PartyMember member in gm.partyManager.members)
                {
                    member.Revive();
                	if(GameManager.battleMode)
                   		gm.partyManager.PrepareForCombat(member);
                }
                gm.playerManager.Heal(gm.playerManager.maxHp * 0.25f);
				gm.viewManager.partyView.playerSprite.MarkAsActive();
				Close();
			};
		}
		// Disabled when the held gold, truncated to an int, is below the price.
		if(gold > (int)gm.playerManager.GetResourceCount("Gold"))
		{
			resurrectButton.GetComponent<UIButton>().isEnabled = false;
		}
		resurrectLabel = giveUpButton.GetComponentInChildren<UILabel>();
		resurrectLabel.text = StringsFactory.Instance.GetString("UI_GIVE_UP");
		resurrectListener = UIEventListener.Get(giveUpButton);
		if(resurrectListener)
		{
			resurrectListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				Close();
				gm.EndMission();
			};
		}
	}

	private void Update()
	{
		if(timer != null)
		{
			timer.Update();
			timerValue.text = ((int)timer.GetRemainingTime()).ToString();
			if(timer.HasElapsed())
			{
				// Cleared first so the expiry path runs once and later frames skip the update.
				timer = null;
				Close();
				gm.EndMission();
			}
		}
	}

	public void Close()
	{
		if(gm.lansdscape)
			gm.viewManager.EmptyLeftPane();
		NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, true);
		gm.viewManager.NotifyModal(false);
		gm.viewManager.RemovePanel(gameObject);
	}
}
