// Stand-in for Easy Save 2's ES2Stream (outside library, not rebuilt): the bytes of a save file being
// written. File format of these stand-ins: "ES2S", a flag byte (1 = encrypted), then the body; an
// encrypted file has a 16-byte salt and a 16-byte IV before its body, which is AES128-CBC encrypted with
// a key derived (PBKDF2, SHA256) from the settings' password. The body is a run of records (see ES2Writer).
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class ES2Stream
{
	internal readonly MemoryStream body = new MemoryStream();
	readonly ES2Settings settings;

	internal ES2Stream(ES2Settings settings)
	{
		this.settings = settings;
	}

	/// <summary>The whole file as it is saved, encrypted when the settings ask.</summary>
	public byte[] ReadAllBytes()
	{
		var file = new MemoryStream();
		file.Write(Encoding.ASCII.GetBytes("ES2S"));
		file.WriteByte(settings.encrypt ? (byte)1 : (byte)0);
		byte[] data = body.ToArray();
		if(settings.encrypt)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(16), iv = RandomNumberGenerator.GetBytes(16);
			file.Write(salt);
			file.Write(iv);
			using(var aes = Cipher(settings, salt))
				data = aes.EncryptCbc(data, iv);
		}
		file.Write(data);
		return file.ToArray();
	}

	/// <summary>The body of a save file, decrypted with the settings' password when the file is encrypted.</summary>
	internal static byte[] Decode(byte[] file, ES2Settings settings)
	{
		if(file.Length < 5 || Encoding.ASCII.GetString(file, 0, 4) != "ES2S")
			throw new IOException("Not a save file");
		if(file[4] == 0)
			return file[5..];
		using(var aes = Cipher(settings, file[5..21]))
			return aes.DecryptCbc(file[37..], file[21..37]);
	}

	static Aes Cipher(ES2Settings settings, byte[] salt)
	{
		var aes = Aes.Create();
		aes.Key = Rfc2898DeriveBytes.Pbkdf2(settings.encryptionPassword, salt, 10000, HashAlgorithmName.SHA256, 16);
		return aes;
	}
}
