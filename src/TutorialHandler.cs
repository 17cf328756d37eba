/*
 * Shows each tutorial prompt at most once. Init builds a flag table and a routine table keyed by
 * TutorialKey, then calls SaveManager.LoadTutorial. Trigger closes any open prompt, stops its
 * countdown, marks the key as shown and runs its routine. Each routine opens a non-modal message
 * box and starts a Countdown coroutine that closes it through DestroyPrompt. The messageBox field
 * holds only the latest prompt, so a new one replaces the old.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialHandler : Singleton<TutorialHandler> {
	/// <summary>
	/// True once a key's prompt has been shown; Trigger ignores keys that are missing here.
	/// </summary>
	public Dictionary<TutorialKey, bool> triggers;
	/// <summary>
	/// Must hold an entry for every key in triggers, or Trigger throws KeyNotFoundException.
	/// </summary>
	public Dictionary<TutorialKey, VoidDelegate> routines;
	public CustomMessageBox messageBox;
	public GameObject tutArrow;
	
	public void Init() {
		InitTriggers();
		InitRoutines();
		
		// LoadTutorial runs after both tables exist, so it finds them in place.
		Singleton<SaveManager>.Instance.LoadTutorial();
	}
	
	public void InitTriggers() {
		triggers = new Dictionary<TutorialKey, bool>();
		triggers.Add(TutorialKey.TAP_KILL, false);
		triggers.Add(TutorialKey.TAP_HEAL, false);
		triggers.Add(TutorialKey.CALL, false);
		triggers.Add(TutorialKey.BOOST, false);
		triggers.Add(TutorialKey.SUMMON, false);
	}
	
	public void InitRoutines() {
		routines = new Dictionary<TutorialKey, VoidDelegate>();
		routines.Add(TutorialKey.TAP_KILL, TapKillRoutine);
		routines.Add(TutorialKey.TAP_HEAL, TapHealRoutine);
		routines.Add(TutorialKey.CALL, CallRoutine);
		routines.Add(TutorialKey.BOOST, BoostRoutine);
		routines.Add(TutorialKey.SUMMON, SummonRoutine);
	}
	
	public void Trigger(TutorialKey key) {
		// An unknown key or one already shown returns without touching the current prompt.
		if (!triggers.ContainsKey(key) || triggers[key])
			return;
		
		DestroyPrompt();
		// The closed prompt's countdown is stopped too, so it cannot close the new prompt early.
		StopCoroutine("Countdown");
		// The flag is set before the routine runs, so a re-entrant Trigger for the same key does
		// nothing.
		triggers[key] = true;
		routines[key]();
	}
	
	public void TapKillRoutine() {
		Hashtable ht = new Hashtable();
		ht.Add("message", Singleton<StringsFactory>.Instance.GetString("TUTORIAL_TAP_KILL"));
		ht.Add("prefab", "CMBTutorial");
		ht.Add("modal", false);
		ht.Add("storePopup", false);
		
		messageBox = PromptManager.ShowMessageBox(ht);
		
		// The coroutine is started by name, because Unity's StopCoroutine(string) in Trigger stops
		// only coroutines started that way. The TAP_KILL prompt closes after 1 second; the others
		// close after 5.
		StartCoroutine("Countdown", 1.0f);
	}
	
	public void TapHealRoutine() {
		Hashtable ht = new Hashtable();
		ht.Add("message", Singleton<StringsFactory>.Instance.GetString("TUTORIAL_TAP_HEAL"));
		ht.Add("prefab", "CMBTutorial");
		ht.Add("modal", false);
		ht.Add("storePopup", false);
		
		messageBox = PromptManager.ShowMessageBox(ht);
		
		StartCoroutine("Countdown", 5.0f);
	}
	
	public void CallRoutine() {
		Hashtable ht = new Hashtable();
		ht.Add("message", Singleton<StringsFactory>.Instance.GetString("TUTORIAL_CALL"));
		ht.Add("prefab", "CMBTutorial");
		ht.Add("modal", false);
		ht.Add("storePopup", false);
		
		messageBox = PromptManager.ShowMessageBox(ht);
		
		StartCoroutine("Countdown", 5.0f);
	}
	
	public void BoostRoutine() {
		Hashtable ht = new Hashtable();
		ht.Add("message", Singleton<StringsFactory>.Instance.GetString("TUTORIAL_BOOST"));
		ht.Add("prefab", "CMBTutorial");
		ht.Add("modal", false);
		ht.Add("storePopup", false);
		
		messageBox = PromptManager.ShowMessageBox(ht);
		
		StartCoroutine("Countdown", 5.0f);
	}
	
	public void SummonRoutine() {
		Hashtable ht = new Hashtable();
		ht.Add("message", Singleton<StringsFactory>.Instance.GetString("TUTORIAL_SUMMON"));
		ht.Add("prefab", "CMBTutorial");
		ht.Add("modal", false);
		ht.Add("storePopup", false);
		
		messageBox = PromptManager.ShowMessageBox(ht);
		
		StartCoroutine("Countdown", 5.0f);
	}
	
	/// <summary>
	/// DestroyPrompt closes whatever prompt is current; Trigger stops an earlier countdown first.
	/// </summary>
	IEnumerator Countdown(float time = 5.0f) {
		// Every routine passes its own time, so the default of 5 is not used by these callers.
		yield return new WaitForSeconds(time);
		DestroyPrompt();
	}
	
	public void TutorialArrow(Transform arrow, float rot, Vector3 pos, Color col) {
		
	}
	
	public void DestroyPrompt() {
		if (messageBox != null) {
			// Tells the view manager that no modal is shown before the panel is removed.
			Singleton<GameManager>.Instance.viewManager.NotifyModal(false);
			Singleton<GameManager>.Instance.viewManager.RemovePanel(messageBox.gameObject);
			if (tutArrow != null) {
				Debug.Log(tutArrow);
				tutArrow.transform.localEulerAngles += new Vector3 (90.0f, 90.0f, 90.0f);
				NGUITools.DestroyImmediate(tutArrow);
			}
			// Clearing the field makes later calls no-ops until a new prompt opens.
			messageBox = null;
		}
	}
}
