// Stand-in for Easy Save 2's ES2Web (outside library, not rebuilt): uploads and downloads raw save files
// through the save server stand-in (StandIn.SaveServer) in process, without network. The URL's query
// (webfilename, webusername, webpassword, tag) names the file; each request completes when its coroutine runs.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using StandIn;

public class ES2Web
{
	readonly string url;

	public byte[] data { get; private set; }
	public bool isError { get; private set; }
	public string errorCode { get; private set; }
	public string error { get; private set; }

	public ES2Web(string url)
	{
		this.url = url;
	}

	public IEnumerator UploadRaw(byte[] data)
	{
		Send(data);
		yield break;
	}

	public IEnumerator Download()
	{
		Send(null);
		yield break;
	}

	/// <summary>Writes the downloaded bytes to a file under Application.persistentDataPath.</summary>
	public void SaveToFile(string path)
	{
		path = ES2.FullPath(path);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, data);
	}

	void Send(byte[] upload)
	{
		var reply = SaveServer.Request(url, new Dictionary<string, string>(), upload);
		data = reply.data;
		errorCode = reply.errorCode;
		error = reply.error;
		isError = error != null;
	}
}
