// Stand-in for Easy Save 2's ES2Settings (outside library, not rebuilt): the options SaveManager sets,
// encryption on or off, its password and its type (AES128).
public class ES2Settings
{
	public enum EncryptionType { AES128 }

	public string encryptionPassword;
	public bool encrypt;
	public EncryptionType encryptionType;

	/// <summary>Resets to the defaults: no encryption, empty password, AES128.</summary>
	public void Init()
	{
		encryptionPassword = "";
		encrypt = false;
		encryptionType = EncryptionType.AES128;
	}
}
