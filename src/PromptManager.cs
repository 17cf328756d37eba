using System.Collections;
using UnityEngine;

/// <summary>
/// Opens a message box from a table: "message", "prefab" (a box prefab under Prefabs/GUI) and
/// "modal" (true when left out).
/// </summary>
public class PromptManager
{
	public static CustomMessageBox ShowMessageBox(Hashtable param)
	{
		GameObject prefab = Resources.Load("Prefabs/GUI/" + param["prefab"]) as GameObject;
		CustomMessageBox messageBox = Singleton<GameManager>.Instance.viewManager.AddPanel(prefab).GetComponent<CustomMessageBox>();
		messageBox.Init((string)param["message"], Singleton<StringsFactory>.Instance.GetString("UI_OK"), null, !param.ContainsKey("modal") || (bool)param["modal"]);
		return messageBox;
	}
}
