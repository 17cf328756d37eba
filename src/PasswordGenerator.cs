/*
 * Builds a random string of the given length from a fixed alphabet using a cryptographic random
 * source.
 */
using UnityEngine;
using System.Security.Cryptography;

public class PasswordGenerator
{
	public PasswordGenerator() {}
	
	public static string Generate(int length)
	{
		string chars = "0123456789abcdefghijklmnopqrstuvwxABCDEFGHIJKLMNOPQRSTUVWXYZ";
		
		RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
		byte[] buffer = new byte[1];
		// The alphabet has 60 characters; 256 % 60 is 16, so limit is 240 and bytes 240 to 255 are
		// redrawn, leaving each character exactly 4 byte values.
		int limit = 256 - (256 % chars.Length);
		
		string pass = string.Empty;
		for(int i=0; i<length; i++)
		{
			do
			{
				rng.GetBytes(buffer);
			}
			while(buffer[0] >= limit);
			
			pass += chars[buffer[0] % chars.Length];
		}
		rng.Dispose();
		
		return pass;
	}
}
