/// <summary>
/// Build switches. GUI_MODE is set while an icon button is held, and is read as
/// ViewManager.GUI_INPUT_MODE to keep the tap from reaching the battle.
/// </summary>
public class Constants
{
	public static bool SAVE_ENABLED = true;
	public static bool ANALYTICS_ENABLED = true;
	// False hides the test missions whose ids start with "x".
	public static bool TEST_SETTINGS_ENABLED = false;
	public static bool GUI_MODE = false;
}
