/*
 * A modal prompt offering to connect for saving. Start raises the modal flag and labels both
 * buttons. Connect sets the save manager's login flag and cancel reopens the options window. Both
 * then call Close, which lowers the flag and removes the panel.
 */
using UnityEngine;

public class FbConnectPanel : MonoBehaviour
{
	public UISprite windowBG;
	public UILabel messageLabel;
	public GameObject connectButton;
	public GameObject cancelButton;
	
	//singletons
	private GameManager gm;
	
	void Start () {
		gm = Singleton<GameManager>.Instance;
		messageLabel.text = Singleton<StringsFactory>.Instance.GetString("MSG_SAVE");
		gm.viewManager.NotifyModal (true);
		
		InitConnectButton();
		InitCancelButton();
	}
	
	public void InitConnectButton() {
		UILabel label = connectButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<StringsFactory>.Instance.GetString("UI_CONNECT");
		UIEventListener listener = UIEventListener.Get ( connectButton );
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
					Singleton<SaveManager>.Instance.login = true;
					// The login flag is set before Close. What happens with it is up to the save
					// manager.
					Close();
				}
			};
		}
	}
	
	public void InitCancelButton() {
		UILabel label = cancelButton.GetComponentInChildren<UILabel>();
		label.text = Singleton<StringsFactory>.Instance.GetString("UI_CANCEL");
		UIEventListener listener = UIEventListener.Get ( cancelButton );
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
					gm.viewManager.ShowOptionWindow();
					Close();
				}
			};
		}
	}
	
	public void Close() {		
		gm.viewManager.NotifyModal(false);
		gm.viewManager.RemovePanel(this.gameObject);
	}
}
