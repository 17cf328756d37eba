using DarkTonic.MasterAudio;

/// <summary>
/// Plays sound effects by name through the audio player.
/// </summary>
public class SFXManager : Singleton<SFXManager> {

	/// <summary>
	/// The audio player finds every sound by its name, so there is no clip table to build.
	/// </summary>
	public void ParseAudio() {
	}

	public void Play(string name, float volume) {
		MasterAudio.PlaySound(name, volume);
	}
}
