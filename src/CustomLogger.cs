/*
 * Static helpers that write a message to the Unity log only when the matching debug flag on the
 * GameManager singleton is set; the flag is read on each call.
 */
using UnityEngine;

public class CustomLogger
{
	public CustomLogger() {}
	
	public static void LogBattle(string message)
	{
		if(Singleton<GameManager>.Instance.debugBattle)
			Debug.Log(message);
	}
	
	public static void LogSave(string message)
	{
		if(Singleton<GameManager>.Instance.debugSave)
			Debug.Log(message);
	}
	
	public static void LogIAP(string message)
	{
		if(Singleton<GameManager>.Instance.debugPurchase)
			Debug.Log(message);
	}
	
	public static void LogSoundError(string message)
	{
		if(Singleton<GameManager>.Instance.debugSound)
			Debug.Log(message);
	}
}
