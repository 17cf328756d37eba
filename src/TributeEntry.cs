/*
 * Fills a tribute row with its title and button caption. Each required item gets a slot showing
 * owned versus required counts and a new icon, grayed out when the player has too few. Slots
 * beyond the requirement count are hidden. Releasing the button runs the tribute routine.
 */
using UnityEngine;
using System.Collections.Generic;

public class TributeEntry : MonoBehaviour {
    public UILabel titleLabel;
    public List<UIWidget> requirements;
    public GameObject button;
    public void Init (string title, string buttonText, Dictionary<string, int> requirements, VoidDelegate tributeRoutine) {
        titleLabel.text = title;
        var index = 0;
        var playerManager = Singleton<GameManager>.Instance.playerManager;
        button.GetComponentInChildren<UILabel>().text = buttonText;
        foreach(var id in requirements) {
            NGUITools.SetActiveSelf(this.requirements[index].gameObject, true);
            // Child lookups by the names "Count" and "Icon" assume that layout inside each
            // requirement widget.
            var countLabel = this.requirements[index].transform.FindChild("Count").GetComponent<UILabel>();
            countLabel.text = "  " + playerManager.GetItemCount(id.Key) + " / " + id.Value.ToString();
            // Removes any icon left by an earlier Init, so calling Init again does not stack
            // icons. The new icon is named "Icon" so the next call finds it.
            var go = this.requirements[index].transform.Find("Icon");
            if (go != null)
                NGUITools.Destroy(go.gameObject);
            string spriteName = Singleton<ItemFactory>.Instance.GetItem(id.Key).spriteName;
            var icon = Singleton<ItemFactory>.Instance.AddIcon(spriteName, this.requirements[index].gameObject, 0.95f, 0.95f);
            icon.name = "Icon";

            // The count is grayed and the icon faded to 0.7 alpha when ItemExists reports fewer
            // than the required amount. Otherwise the count returns to white, undoing any earlier
            // graying.
            if(!playerManager.ItemExists(id.Key, id.Value)) {
                countLabel.color = Color.gray;
                countLabel.effectColor = Color.black;
                var iconWidget = icon.GetComponent<UIWidget>();
                if(iconWidget != null)
                    iconWidget.alpha = 0.7f;
            }
            else {
                countLabel.color = Color.white;
                countLabel.effectColor = Color.black;
            }
            index++;
        }
        // Hides slots left over from a previous Init that had more requirements.
        for(var i = index; i < this.requirements.Count; i++) {
            NGUITools.SetActiveSelf(this.requirements[i].gameObject, false);
        }
        var listener = UIEventListener.Get(button);
        if(listener)
            listener.onPress = delegate (GameObject go, bool pressed) {
                if(pressed)
                    return;
                if(tributeRoutine != null)
                    tributeRoutine();
            };
    }
}
