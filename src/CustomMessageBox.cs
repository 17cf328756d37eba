/*
 * A message box panel that shows either a single confirm button or a yes/no pair. Each button runs
 * an optional callback on release, and then the box removes itself. In landscape only, the Place
 * methods clear a view pane, move the window into it and record that pane in side, so the release
 * handler can clear the same pane. A modal box raises the view manager's modal flag in Init and
 * lowers it on release.
 */
using UnityEngine;
using System.Collections;

public class CustomMessageBox : MonoBehaviour
{
	public UIWidget windowBG;
	public UISprite bg;
    public GameObject confirmButton;
    public GameObject yesButton;
	public GameObject noButton;
	public UILabel messageLabel;
	/// <summary>
	/// Set only by the Place methods. In portrait it keeps whatever value it already had.
	/// </summary>
	public UISide side;

	public void PlaceRight() {
		if(Singleton<GameManager>.Instance.lansdscape) {
			Singleton<GameManager>.Instance.viewManager.EmptyRightPane();
			Singleton<GameManager>.Instance.viewManager.PlaceRight(windowBG.transform);
			side = UISide.RIGHT;
		}
	}
	
	public void PlaceLeft() {
		if(Singleton<GameManager>.Instance.lansdscape) {
			Singleton<GameManager>.Instance.viewManager.EmptyLeftPane();
			Singleton<GameManager>.Instance.viewManager.PlaceLeft(windowBG.transform);
			side = UISide.LEFT;
		}
	}
	
	public void PlaceMid() {
		if(Singleton<GameManager>.Instance.lansdscape) {
			Singleton<GameManager>.Instance.viewManager.EmptyMidPane();
			Singleton<GameManager>.Instance.viewManager.PlaceMid(windowBG.transform);
			side = UISide.MID;
		}
	}	

    public void Init(string message, string buttonText, VoidDelegate postRoutine, bool modal = true)
	{
        if (modal)
        {
            Singleton<GameManager>.Instance.viewManager.NotifyModal(true);
        }
		NGUITools.SetActiveSelf(yesButton, false);
        NGUITools.SetActiveSelf(noButton, false);
        messageLabel.text = message;
        // A box whose object carries the instantiated tutorial name gets no confirm button and no
        // release handler, so nothing here closes it.
        if(this.gameObject.name == "CMBTutorial(Clone)"){
            NGUITools.SetActiveSelf(confirmButton, false);
        } else {
            InitButton(confirmButton, buttonText, postRoutine, modal);
        }

	}

	/// <summary>
	/// Reads the keys message, yesButtonText, yesPressRoutine, noButtonText and noPressRoutine. A
	/// missing key comes through the casts as null, and a null routine is skipped on release.
	/// </summary>
	public void Init(Hashtable ht, bool modal = true)
	{
        if (modal)
        {
            Singleton<GameManager>.Instance.viewManager.NotifyModal(true);
        }
		NGUITools.SetActiveSelf(confirmButton, false);
		string message = ht["message"] as string;
		messageLabel.text = message;

		string buttonText = ht["yesButtonText"] as string;
		VoidDelegate pressRoutine = ht["yesPressRoutine"] as VoidDelegate;

		InitButton(yesButton, buttonText, pressRoutine, modal);

		buttonText = ht["noButtonText"] as string;
		pressRoutine = ht["noPressRoutine"] as VoidDelegate;

		InitButton(noButton, buttonText, pressRoutine, modal);
	}

	public void InitButton(GameObject targetButton, string buttonText, VoidDelegate pressRoutine, bool modal)
	{
		targetButton.GetComponentInChildren<UILabel>().text = buttonText;
		
		UIEventListener listener = UIEventListener.Get ( targetButton );
		if (listener)
        {
			listener.onPress = delegate(GameObject go, bool pressed) 
            {
				if(pressed) {
				    //mouse down
				}
                else 
                {
					//mouse up
					if(pressRoutine != null) {
						// The caller's routine runs before the modal flag is cleared and the panel
						// is removed.
						pressRoutine();
					}
                    if (modal)
                    {
                        Singleton<GameManager>.Instance.viewManager.NotifyModal(false);
                    }
					if(side == UISide.LEFT) {
						Singleton<GameManager>.Instance.viewManager.EmptyLeftPane();
					}
					else if(side == UISide.RIGHT) {
						Singleton<GameManager>.Instance.viewManager.EmptyRightPane();
					}
					else if(side == UISide.MID) {
						Singleton<GameManager>.Instance.viewManager.EmptyMidPane();
					}
					// A release on either button closes the whole box.
					Singleton<GameManager>.Instance.viewManager.RemovePanel(gameObject);
				}
			};
		}
	}
}
