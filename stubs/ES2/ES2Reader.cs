// Stand-in for Easy Save 2's ES2Reader (outside library, not rebuilt): reads the tagged values of a save
// file written by the ES2Writer stand-in, from a file under Application.persistentDataPath or from its bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class ES2Reader : IDisposable
{
	readonly Dictionary<string, object> values = new Dictionary<string, object>();

	ES2Reader(byte[] file, ES2Settings settings)
	{
		var input = new BinaryReader(new MemoryStream(ES2Stream.Decode(file, settings)));
		while(input.BaseStream.Position < input.BaseStream.Length)
			values[input.ReadString()] = ReadValue(input);
	}

	public static ES2Reader Create(string identifier, ES2Settings settings)
	{
		return new ES2Reader(File.ReadAllBytes(ES2.FullPath(identifier)), settings);
	}

	public static ES2Reader Create(byte[] bytes, ES2Settings settings)
	{
		return new ES2Reader(bytes, settings);
	}

	public bool TagExists(string tag)
	{
		return values.ContainsKey(tag);
	}

	public T Read<T>(string tag)
	{
		return (T)values[tag];
	}

	public List<T> ReadList<T>(string tag)
	{
		return ((List<object>)values[tag]).Cast<T>().ToList();
	}

	public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>(string tag)
	{
		return ((Dictionary<object, object>)values[tag]).ToDictionary(e => (TKey)e.Key, e => (TValue)e.Value);
	}

	/// <summary>
	/// Does nothing here because the constructor reads the whole file, while Easy Save's reader
	/// closes its open file.
	/// </summary>
	public void Dispose()
	{
	}

	static object ReadValue(BinaryReader input)
	{
		switch(input.ReadChar())
		{
			case 'i': return input.ReadInt32();
			case 'f': return input.ReadSingle();
			case 's': return input.ReadString();
			case 'b': return input.ReadBoolean();
			case 'L':
				var list = new List<object>();
				for(int n = input.ReadInt32(); n > 0; n--)
					list.Add(ReadValue(input));
				return list;
			case 'D':
				var dictionary = new Dictionary<object, object>();
				for(int n = input.ReadInt32(); n > 0; n--)
					dictionary.Add(ReadValue(input), ReadValue(input));
				return dictionary;
			default: return null;
		}
	}
}
