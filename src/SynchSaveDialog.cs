/*
 * Modal dialog that asks whether to load saved data. Start marks the view as modal, fills both
 * labels and wires the two buttons. Each button acts on release and clears the modal flag before
 * removing the dialog. Only confirm also ends a running mission and sets SaveManager's download
 * flag.
 */
using DG.Tweening;
using UnityEngine;

public class SynchSaveDialog : MonoBehaviour
{
    public GameObject windowBG;
    public UILabel messageLabel;
    public UILabel warningLabel;
    public GameObject confirmButton;
    public GameObject cancelButton;
    private GameManager gm;

    void Start()
    {
        gm = GameManager.Instance;
        // Must be paired with NotifyModal(false); both button handlers do this before removing the
        // dialog.
        gm.viewManager.NotifyModal(true);

        messageLabel.text = StringsFactory.Instance.GetString("MSG_LOAD_DATA");
        warningLabel.text = StringsFactory.Instance.GetString("MSG_WARNING_PROGRESS");

        InitConfirmButton();
        InitCancelButton();
    }

    public void InitConfirmButton()
    {
        UILabel label = confirmButton.GetComponentInChildren<UILabel>();
        label.text = StringsFactory.Instance.GetString("UI_LOAD");

        UIEventListener listener = UIEventListener.Get(confirmButton);
        if (listener)
        {
            listener.onPress = delegate (GameObject go, bool pressed)
            {
                // onPress fires on both press and release. Returning on press makes the action run
                // once, on release.
                if (pressed) return;
                gm.viewManager.NotifyModal(false);

                if (gm.currentMission != null)
                {
                    gm.EndMission();
                }

                // The mission is ended before the flag is set, so the download never starts with a
                // mission still running.
                SaveManager.Instance.download = true;
                gm.viewManager.RemovePanel(this.gameObject);
            };
        }
    }

    public void InitCancelButton()
    {
        UILabel label = cancelButton.GetComponentInChildren<UILabel>();
        label.text = StringsFactory.Instance.GetString("UI_CANCEL");

        UIEventListener listener = UIEventListener.Get(cancelButton);
        if (listener)
        {
            listener.onPress = delegate (GameObject go, bool pressed)
            {
                // Handles release only, the same way as the confirm button.
                if (pressed) return;
                gm.viewManager.NotifyModal(false);
                gm.viewManager.RemovePanel(this.gameObject);
            };
        }
    }
}
