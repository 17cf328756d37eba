// Stand-in for the MasterAudio audio player (outside library, not rebuilt; src imports its namespace
// DarkTonic.MasterAudio): plays nothing, writes each sound's name to the log.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static void PlaySound(string name, float volume)
		{
			Debug.Log("Sound: " + name + " " + volume);
		}
	}
}
