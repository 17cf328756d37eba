// Stand-in for the GoogleAnalytics plugin (outside library, not rebuilt): sends nothing; once tracking
// has started, each event is written to the log.
using UnityEngine;

public static class GoogleAnalytics
{
	static bool tracking;

	public static void StartTracking()
	{
		tracking = true;
		Debug.Log("Analytics: tracking started");
	}

	/// <summary>Records one event (the game's GoogleAnalyticsHelper sends them); dropped until tracking starts.</summary>
	public static void LogEvent(string category, string action, string label, int value)
	{
		if(tracking)
			Debug.Log("Analytics: " + category + " " + action + " " + label + " " + value);
	}
}
