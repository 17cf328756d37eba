// Stand-in for Unity's WWW and WWWForm (engine web requests, not rebuilt): no network; every request goes
// to the in-process save server stand-in (StandIn.SaveServer) and completes at construction.
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value)
		{
			fields[fieldName] = value;
		}
	}

	public class WWW
	{
		public string text { get; private set; }
		public string error { get; private set; }

		public WWW(string url, WWWForm form)
		{
			var reply = SaveServer.Request(url, form.fields, null);
			text = reply.text;
			error = reply.error == null ? null : reply.errorCode + " " + reply.error;
		}
	}
}
