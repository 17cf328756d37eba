/*
 * A panel that sells one blessing for 20 gold. Start wires the pray button, moves the window to
 * the right pane in landscape, and fills in the cost, description and blessing list. Releasing
 * pray spends the gold and calls the player manager's GetIAPSkill. If gold is short, this panel is
 * replaced by a message box whose OK reopens the skill panel.
 */
using UnityEngine;

public class GoldSkillPanel : MonoBehaviour
{
	public UIWidget windowBG;
	public GameObject prayButton;
	public GameObject closeButton;
	public UILabel costLabel;
	public UILabel descLabel;
	public UILabel blessingsLabel;
	
	private GameManager gm;
	
	void Start ()
	{
		gm = Singleton<GameManager>.Instance;
		InitPrayButton();
		if(gm.lansdscape) {
			gm.viewManager.PlaceRight(windowBG.transform);
			NGUITools.SetActiveSelf(closeButton, false);
            
		}
		// This 20 must match the check and charge in the pray handler.
		costLabel.text = 20.ToString();
		descLabel.text = Singleton<StringsFactory>.Instance.GetString("UI_CALL_GODS");
		blessingsLabel.text = Singleton<StringsFactory>.Instance.GetString("UI_ACTIVE_BLESSINGS") + ":\n\n";
		// The listed names come from three fixed string keys, not from player state.
		blessingsLabel.text += Singleton<StringsFactory>.Instance.GetString("IAP_SKILL_3XBOOST_NAME") + "\n";
		blessingsLabel.text += Singleton<StringsFactory>.Instance.GetString("IAP_SKILL_3XGOLD_NAME") + "\n";
		blessingsLabel.text += Singleton<StringsFactory>.Instance.GetString("IAP_SKILL_MONSTER_DEDUCT_NAME") + "\n";
    }
	
	public void InitPrayButton() {
		UILabel label = prayButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<StringsFactory>.Instance.GetString("UI_PRAY");
        UIEventListener listener = UIEventListener.Get(prayButton);
        if (listener) {
            listener.onPress = delegate (GameObject go, bool pressed) {
                if (pressed) {
                    //mouse down
                }
                else {
                    //mouse up
                    prayButton.GetComponent<UIButton>().isEnabled = false;
                    if (gm.playerManager.GetResourceCount("Gold") >= 20f) {
                         gm.playerManager.UseResource("Gold", 20f);
                         gm.playerManager.GetIAPSkill();
                    }
                    else
                    {
                         ShowErrorMessage(Singleton<StringsFactory>.Instance.GetString("MSG_NO_GOLD"));
                    }
                }
            };
        }
        //confirms IAP skill hasn't been activated to ensure price isnt used
        prayButton.GetComponent<UIButton>().isEnabled = gm.playerManager.iapSkill == null;
	}
	
	/// <summary>
	/// A release removes this panel. In landscape, Start hides this button.
	/// </summary>
	public void InitCloseButton() {
		UILabel label = closeButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<StringsFactory>.Instance.GetString("UI_CLOSE");
		UIEventListener listener = UIEventListener.Get ( closeButton );
		if (listener)
        {
			listener.onPress = delegate(GameObject go, bool pressed) 
            {
				if(pressed) 
                {
					//mouse down
				}
                else 
                {
					//mouse up
					gm.viewManager.RemovePanel(this.gameObject);
				}
			};
		}
	}	

	/// <summary>
	/// The box is non-modal and is placed in the right pane in landscape. This panel is removed
	/// once the box is up.
	/// </summary>
	public void ShowErrorMessage(string message) {
		//custom message box panel
		GameObject boxPanelPrefab = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
		GameObject boxPanelObj = Singleton<GameManager>.Instance.viewManager.AddPanel(boxPanelPrefab, false, true);
		CustomMessageBox panel = boxPanelObj.GetComponent<CustomMessageBox>();
		panel.PlaceRight();	
		panel.Init(message, Singleton<StringsFactory>.Instance.GetString("UI_OK"), 
			delegate() {
				Singleton<GameManager>.Instance.viewManager.ShowIAPSkillPanel();
			}, false);
		Singleton<GameManager>.Instance.viewManager.RemovePanel(this.gameObject);
	}
}
