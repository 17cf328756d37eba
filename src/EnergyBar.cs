/*
 * Shows an energy tooltip while the bar is held down. A press removes any open tooltip, adds a new
 * panel and fills it through TooltipTimers. While infoTooltip is set, Update refreshes the text
 * every frame, and a release removes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyBar : MonoBehaviour {

	public GameObject tooltipPrefab;
	private Tooltip infoTooltip;
	
	private ViewManager vm;
	private PlayerManager pm;
	private Tooltip tooltip;

	void Start () {
		vm = Singleton<GameManager>.Instance.viewManager;
		pm = Singleton<GameManager>.Instance.playerManager;

		InitEnergyTooltip();
	}

	void Update () {
		if( infoTooltip != null)
		{
			TooltipTimers();
		}
	}
	
	public void InitEnergyTooltip() {
		UIEventListener listener = UIEventListener.Get ( this.gameObject );
		if (listener)
        {
			listener.onPress = delegate(GameObject go, bool pressed) 
			{
				if(pressed) 
				{
					if(infoTooltip != null) {
						vm.RemovePanel(infoTooltip.gameObject);
					}
                    GameObject tooltipObj = vm.AddPanel(tooltipPrefab, false, false);
					tooltip = tooltipObj.GetComponent<Tooltip> ();
                    TooltipTimers();
				} 
				else 
				{
                    if(tooltipPrefab != null){
					    vm.RemovePanel(infoTooltip.gameObject);
					}
				}
				
			};
		}
	}

	//gets energy info
	void TooltipTimers() {
		Vector3 pos = this.transform.position;
		string text = string.Empty;
		string body = string.Empty;

		if(pm.energyTimer == null) {
			body += Singleton<StringsFactory>.Instance.GetString("MSG_ENERGY_FULL");
			// With full energy the recharge line shows 120/60, which is 2 minutes per point.
			text += Singleton<StringsFactory>.Instance.GetString("MSG_ENERGY_RECHARGE") + " " + 
				( 120f / 60f ).ToString() + " " + 
					Singleton<StringsFactory>.Instance.GetString("UI_MINUTES");
		}
		else {
			System.TimeSpan ts = System.TimeSpan.FromSeconds(pm.energyTimer.GetRemainingTime());

			text = Singleton<StringsFactory>.Instance.GetString("MSG_ENERGY_TOTAL") + " ";
			
			// Time to full assumes a cap of 50 and 120 seconds per point, minus the part of the
			// current cycle already gone. Example: 45 energy with 1:30 left gives 5*120 - 30 = 570
			// s, shown as 00:09:30.
			float minutes_float = (50f - pm.GetResourceCount("Energy")) * 120f; // player energy x seconds for recharge
			minutes_float -= 120f - ((ts.Minutes * 60) + ts.Seconds); // reduce minutes by remaining time
			minutes_float /= 60.0f;
			float hours = Mathf.FloorToInt(minutes_float / 60.0f);
			minutes_float -= (hours * 60);
			minutes_float = Mathf.FloorToInt(minutes_float);

			if (hours < 10.0f) text += "0";
			text += hours + ":";
			if (minutes_float < 10.0f) text += "0";
			text += minutes_float;
			
			// The next-point line always shows 00 hours, because only the minutes and seconds of
			// the remaining time are used.
			body = Singleton<StringsFactory>.Instance.GetString("MSG_ENERGY_TIMER") + " 00:";
			// "Next In: 00:00:00"
			if(ts.Minutes > 0) {
				if(ts.Minutes < 10) {
					body += "0";
				}
				body += ts.Minutes.ToString();
				minutes_float -= ts.Minutes;
			}
			else {
				body += "00";
			}
			// The seconds of the current cycle also end the total. The total differs from the
			// remaining time only by whole 120-second steps.
			if(ts.Seconds > 0) {
				body +=":";
				text += ":";
				if(ts.Seconds < 10) {
					body +="0";
					text += "0";
				}
				body += ts.Seconds.ToString();
				text += ts.Seconds.ToString();
			}
			else {
				body +=":00";
				text += ":00";
			}
		}

		List<string> stats = new List<string>();
		stats.Add(Singleton<StringsFactory>.Instance.GetString("UI_ENERGY"));
		stats.Add(body);
		stats.Add(text);
		tooltip.Init(pos, stats);
		// Storing the tooltip here turns on the per-frame refresh in Update.
		infoTooltip = tooltip;
	}
}
