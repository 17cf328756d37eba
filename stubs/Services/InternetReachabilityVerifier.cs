// Stand-in for the InternetReachabilityVerifier plugin (outside library, not rebuilt): the network check.
// The net counts as verified unless the setting GAME_OFFLINE is "1" or "true"; the save server stand-in
// cannot be reached then either.
using System;

public class InternetReachabilityVerifier
{
	public enum Status { NetVerified, Offline }

	static readonly InternetReachabilityVerifier instance = new InternetReachabilityVerifier();

	InternetReachabilityVerifier()
	{
	}

	public static InternetReachabilityVerifier Instance { get { return instance; } }

	public Status status { get { return Offline ? Status.Offline : Status.NetVerified; } }

	internal static bool Offline
	{
		get
		{
			string value = Environment.GetEnvironmentVariable("GAME_OFFLINE");
			return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
