/// <summary>
/// Game events sent to analytics; they are dropped until GameManager starts tracking.
/// </summary>
public class GoogleAnalyticsHelper
{
	public static void StartMissionEvent(string missionName)
	{
		// Arguments are category, action, label and value; the mission name goes in the label and
		// the value stays 0.
		GoogleAnalytics.LogEvent("Mission", "Start", missionName, 0);
	}

	public static void EndMissionEvent(string missionName)
	{
		GoogleAnalytics.LogEvent("Mission", "End", missionName, 0);
	}

	public static void StartRaidEvent(string missionName)
	{
		GoogleAnalytics.LogEvent("Raid", "Start", missionName, 0);
	}

	public static void SummoningEvent(string summonName)
	{
		GoogleAnalytics.LogEvent("Summon", "Group", summonName, 0);
	}

	public static void ViewHeroEvent()
	{
		// The label is empty and the value 0, so only the event itself is logged.
		GoogleAnalytics.LogEvent("Hero", "View", "", 0);
	}

	public static void ExpandInventoryEvent()
	{
		GoogleAnalytics.LogEvent("Inventory", "Expand", "", 0);
	}

	public static void TapEvent(int tapCount)
	{
		// This is the only event that passes a count as its value; the others send 0.
		GoogleAnalytics.LogEvent("Battle", "Taps", "", tapCount);
	}
}
