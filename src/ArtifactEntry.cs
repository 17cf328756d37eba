/*
 * One artifact row shows the name, the description and an upgrade button labelled with the cost.
 * Releasing the button spends the cost in gold and levels the artifact up, then refreshes the
 * description and the button for the new level.
 */
using UnityEngine;

public class ArtifactEntry : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public GameObject upgradeButton;

    private Artifact artifact;

    public void Init(Artifact artifact)
    {
        this.artifact = artifact;
        nameLabel.text = artifact.name;
        descLabel.text = artifact.description;
        RefreshButton();

        UIEventListener componentListener = UIEventListener.Get(upgradeButton);
        if (componentListener)
        {
            componentListener.onPress = delegate(GameObject go, bool pressed)
            {
                if (pressed) { }
                else
                {
                    // The cost is read before LevelUp, so the gold spent is the price of the
                    // current level; RefreshButton then shows the new cost.
                    Singleton<GameManager>.Instance.playerManager.UseResource("Gold", this.artifact.cost);
                    artifact.LevelUp();
                    descLabel.text = artifact.description;
                    RefreshButton();
                }
            };
        }
    }

    /// <summary>
    /// The button is enabled only while the gold covers the cost.
    /// </summary>
    public void RefreshButton() 
    {
        UILabel label = upgradeButton.GetComponentInChildren<UILabel>();
        label.text = Singleton<StringsFactory>.Instance.GetString("UI_UPGRADE") + " (" + artifact.cost.ToString() + ")";

        // The gold balance is truncated to int before the compare, so 99.9 gold counts as 99 and a
        // cost of 100 leaves the button disabled.
        int bal = (int)Singleton<GameManager>.Instance.playerManager.GetResourceCount("Gold");
        int cost = artifact.cost;
        upgradeButton.GetComponent<UIButton>().isEnabled = bal >= cost;
    }
}
