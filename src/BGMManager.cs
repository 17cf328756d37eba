using DarkTonic.MasterAudio;

/// <summary>
/// Plays background music by name through the audio player.
/// </summary>
public class BGMManager : Singleton<BGMManager> {

	/// <summary>
	/// The audio player finds every track by its name, so there is no clip table to build.
	/// </summary>
	public void ParseAudio() {
	}

	public void Play(string name, float volume) {
		MasterAudio.PlaySound(name, volume);
	}
}
