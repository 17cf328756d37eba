/*
 * A popup shows one artifact's name, description and icon, with an OK button that brings back the
 * item panel and removes this popup. Start only moves the window to the right in landscape; Init
 * fills in the content and wires the button.
 */
using UnityEngine;

public class ArtifactInfoPanel : MonoBehaviour
{
    public UIWidget windowBG;
    public UISprite icon;
    public UILabel nameLabel;
    public UILabel descLabel;
    public GameObject confirmButton;

    void Start()
    {
        if (Singleton<GameManager>.Instance.lansdscape)
        {
            Singleton<GameManager>.Instance.viewManager.PlaceRight(windowBG.transform);
        }
    }

    public void Init(Artifact artifact)
    {   
        nameLabel.text = artifact.name;
        descLabel.text = artifact.description;
        UILabel label = confirmButton.GetComponentInChildren<UILabel>();
        label.text = Singleton<StringsFactory>.Instance.GetString("UI_OK");

        // The icon changes only when the sprite name is non-empty and present in the icon's atlas;
        // otherwise the prefab's sprite stays.
        string artifactSpriteName = artifact.spriteName;
        if (!string.IsNullOrEmpty(artifactSpriteName))
        {
            if (icon.atlas.GetSprite(artifact.spriteName) != null)
            {
                icon.spriteName = artifactSpriteName;
            }
        }

        UIEventListener listener = UIEventListener.Get(confirmButton);
        if (listener)
        {
            // On release, the item panel is shown first and then this popup's game object is
            // removed.
            listener.onPress = delegate(GameObject go, bool pressed)
            {
                if (pressed) { }
                else
                {
                    Singleton<GameManager>.Instance.viewManager.ShowItemPanel();
                    Singleton<GameManager>.Instance.viewManager.RemovePanel(gameObject);
                }
            };
        }
    }
}
