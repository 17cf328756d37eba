/*
 * Shows a message box with one icon and count per resource, up to the number of slots, and can
 * make it modal. In landscape it can dock the box into the left or right pane after clearing that
 * pane.
 */
using System.Collections.Generic;

using UnityEngine;

public class ResourceMessageBox: MonoBehaviour
{
	public UIWidget windowBG;
	public UISprite bg;
	public GameObject confirmButton;
	public UILabel messageLabel;
	public UIGrid grid;
	public List<UIWidget> resources;

	public void PlaceRight()
	{
		if(!GameManager.Instance.lansdscape)
			return;

		GameManager.Instance.viewManager.EmptyRightPane();
		GameManager.Instance.viewManager.PlaceRight(windowBG.transform);
	}

	public void PlaceLeft()
	{
		if(!GameManager.Instance.lansdscape)
			return;

		GameManager.Instance.viewManager.EmptyLeftPane();
		GameManager.Instance.viewManager.PlaceLeft(windowBG.transform);
	}

	public void Init(string message, Dictionary<string, int> resources, VoidDelegate postRoutine, bool modal = true)
	{
		if (modal) {
			GameManager.Instance.viewManager.NotifyModal(true);
		}
		messageLabel.text = message;
		confirmButton.GetComponentInChildren<UILabel>().text = StringsFactory.Instance.GetString("UI_OK");
		
		UIEventListener confirmButtonListener = UIEventListener.Get(confirmButton);
		if(confirmButtonListener)
		{
			confirmButtonListener.onPress = delegate(GameObject go, bool pressed)
			{
				if(pressed)
					return;
				if(postRoutine != null)
					postRoutine();
				// Modal state is released only if this box set it, and only after postRoutine has
				// run.
				if (modal) {
					GameManager.Instance.viewManager.NotifyModal(false);
				}
				GameManager.Instance.viewManager.RemovePanel(gameObject);
			};
		}

		int i = 0;
		// Entries fill the slots in dictionary enumeration order, so the dictionary must not hold
		// more entries than this.resources has slots.
		foreach(KeyValuePair<string, int> pair in resources)
		{
			UILabel text = this.resources[i].GetComponentInChildren<UILabel>();
			text.text = "x" + pair.Value.ToString();
			UISprite icon = this.resources[i].GetComponentInChildren<UISprite>();
			string spriteName = ItemFactory.Instance.GetItem(pair.Key).spriteName;
			// The icon keeps its prefab sprite unless the item's sprite name is set and that
			// sprite exists in the widget's atlas.
			if(!string.IsNullOrEmpty(spriteName) && icon.atlas.GetSprite(spriteName) != null)
				icon.spriteName = spriteName;
			i++;
		}

		for(int j = i; j < this.resources.Count; j++)
		{
			NGUITools.SetActiveSelf(this.resources[j].gameObject, false);
		}
	}
}
