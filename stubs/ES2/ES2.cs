// Stand-in for Easy Save 2's ES2 class (outside library, not rebuilt): loads a file's raw bytes. Paths and
// identifiers are relative to Application.persistentDataPath.
using System.IO;
using UnityEngine;

public static class ES2
{
	public static byte[] LoadRaw(string path)
	{
		return File.ReadAllBytes(FullPath(path));
	}

	internal static string FullPath(string identifier)
	{
		return Path.Combine(Application.persistentDataPath, identifier);
	}
}
