// Stand-in for Easy Save 2's ES2Writer (outside library, not rebuilt): writes tagged values to a save file
// under Application.persistentDataPath. A record is the tag (BinaryWriter string), a type byte and the
// value: 'i' int, 'f' float, 's' string, 'n' null, 'b' bool, 'L' list (count, values), 'D' dictionary
// (count, key and value pairs). A later record with the same tag replaces an earlier one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ES2Writer : IDisposable
{
	readonly string path;
	readonly BinaryWriter output;

	public ES2Stream stream { get; private set; }

	ES2Writer(string path, ES2Settings settings)
	{
		this.path = path;
		stream = new ES2Stream(settings);
		output = new BinaryWriter(stream.body);
	}

	public static ES2Writer Create(string identifier, ES2Settings settings)
	{
		return new ES2Writer(ES2.FullPath(identifier), settings);
	}

	public void Write<T>(T param, string tag)
	{
		output.Write(tag);
		WriteValue(param);
	}

	public void Write<T>(List<T> param, string tag)
	{
		output.Write(tag);
		WriteValue(param);
	}

	public void Write<TKey, TValue>(Dictionary<TKey, TValue> param, string tag)
	{
		output.Write(tag);
		WriteValue(param);
	}

	/// <summary>Writes the file, replacing any file already there.</summary>
	public void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, stream.ReadAllBytes());
	}

	public void Dispose()
	{
	}

	void WriteValue(object value)
	{
		switch(value)
		{
			case null: output.Write('n'); break;
			case int i: output.Write('i'); output.Write(i); break;
			case float f: output.Write('f'); output.Write(f); break;
			case string s: output.Write('s'); output.Write(s); break;
			case bool b: output.Write('b'); output.Write(b); break;
			case IDictionary d:
				output.Write('D');
				output.Write(d.Count);
				foreach(DictionaryEntry e in d)
				{
					WriteValue(e.Key);
					WriteValue(e.Value);
				}
				break;
			case IList l:
				output.Write('L');
				output.Write(l.Count);
				foreach(object o in l)
					WriteValue(o);
				break;
			default: throw new NotSupportedException("ES2Writer cannot write " + value.GetType());
		}
	}
}
