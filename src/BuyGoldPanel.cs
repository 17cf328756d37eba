/*
 * Shows a store window with four fixed gold packages and passes the chosen product ID to the
 * in-app purchase helper. Start sets the labels and wires each package button through
 * InitBuyButton. Each button's release handler calls Purchase. In the editor, Purchase shows a
 * message box instead of buying. A purchase and a dismissed message box both send the player back
 * to the summon panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuyGoldPanel : MonoBehaviour
{
	public UIWidget windowBG;
	public List<GameObject> buyButtons;
	public List<UILabel> countLabels;
	public List<UILabel> goldLabels;
	public GameObject closeButton;
	public UILabel titleLabel;


	void Start ()
	{
		titleLabel.text = Singleton<StringsFactory>.Instance.GetString ("UI_BUY_GOLD");
		
		//creating buttons with values
		InitBuyButton( 0, "incrpg_20_gold", 20);   //"incrpg_20_gold"
		InitBuyButton( 1, "incrpg_50_gold", 50);	//"incrpg_50_gold"
		InitBuyButton( 2, "incrpg_250_gold", 250);   //"incrpg_250_gold"
		InitBuyButton( 3, "incrpg_1000_gold", 1000);  //"incrpg_1000_gold"
		
		//assigning modal window postions	
		if(Singleton<GameManager>.Instance.lansdscape) {
			Singleton<GameManager>.Instance.viewManager.PlaceRight(windowBG.transform);
			NGUITools.SetActiveSelf(closeButton, false);
		}
	}	
	
	public void InitBuyButton(int index, string SKU, int count) {
		countLabels[ index].text = count.ToString();
		goldLabels[ index].text = Singleton<StringsFactory>.Instance.GetString ("UI_GOLD");
		UILabel label = buyButtons[index].GetComponentInChildren<UILabel>();
		label.text = count.ToString();

		UIEventListener listener = UIEventListener.Get(buyButtons[index]);
		if(listener) {
			// Each delegate captures its own SKU, and Purchase runs only on the release half of
			// the press.
			listener.onPress = delegate(GameObject go, bool pressed) {
				if(pressed) {
					//nothing
				}
				else {
					Purchase(SKU);
				}
			};
		}		
	}
	
	public void Purchase(string SKU) {
		// Only the two editor platforms show the message. Every other platform sends the request
		// to the IAP helper.
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor) 
		{
			ShowErrorMessage("Transactions not implemented for this platform!");
		}
		else 
		{
			//this calls unityiap for the selected gold package
			Singleton<IAPHelper>.Instance.Purchase(SKU);
			// The summon panel is shown as soon as the request is handed off. This code does not
			// wait for the purchase result.
			Singleton<GameManager>.Instance.viewManager.ShowSummonPanel();
		}
	}

	public void ShowErrorMessage(string message) {
		//custom message box panel
		GameObject boxPanelPrefab = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
		GameObject boxPanelObj = Singleton<GameManager>.Instance.viewManager.AddPanel(boxPanelPrefab, false, true);
		CustomMessageBox panel = boxPanelObj.GetComponent<CustomMessageBox>();
		panel.PlaceRight();	
		panel.Init(message, Singleton<StringsFactory>.Instance.GetString("UI_OK"), 
			delegate() {
				Singleton<GameManager>.Instance.viewManager.ShowSummonPanel();
			}, true);//shows modal block when window comes up
		// The store panel is removed once the message box is up. Pressing OK on the box returns to
		// the summon panel.
		Singleton<GameManager>.Instance.viewManager.RemovePanel(gameObject);
	}

	public void InitCloseButton() {
		closeButton.GetComponentInChildren<UILabel>().text = Singleton<StringsFactory>.Instance.GetString("UI_CLOSE");
		UIEventListener listener = UIEventListener.Get(closeButton);
		if(listener) {
			listener.onClick = delegate(GameObject go) {
				// Closing re-enables the summon button, reopens the missions panel in portrait
				// only, and then removes this panel.
				GameManager gm = Singleton<GameManager>.Instance;
				gm.viewManager.summonButton.GetComponent<UIButton>().isEnabled = true;
				if(gm.lansdscape) {
					//do nothing
				}
				else {
					gm.viewManager.ShowMissionsPanel();
				}
				gm.viewManager.RemovePanel(gameObject);
			};
		}
	}
}
