// Stand-in for the game's save server, register.php and ES2.php (an outside web service, not rebuilt):
// answers the WWW and ES2Web stand-ins in process, without network; the URL's host is ignored. It keeps
// its data in the folder named by the setting GAME_SAVE_SERVER_DIR (default: save_server under
// Application.persistentDataPath): users.txt holds one user a line, tab separated - name, device id,
// last log time (Unix seconds), Facebook name - and uploads lie in files/<user>/<file name>/<tag>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace StandIn
{
	internal static class SaveServer
	{
		static string Dir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_SAVE_SERVER_DIR");
				return string.IsNullOrEmpty(dir) ? Path.Combine(Application.persistentDataPath, "save_server") : dir;
			}
		}

		/// <summary>Answers one request from its form fields and URL query, with the bytes of an upload.
		/// Gives the reply text or the downloaded bytes, or an error code and message.</summary>
		internal static (string text, byte[] data, string errorCode, string error) Request(string url, Dictionary<string, string> form, byte[] upload)
		{
			if(InternetReachabilityVerifier.Offline)
				return (null, null, "0", "Cannot connect to destination host");
			var fields = new Dictionary<string, string>(form);
			string[] parts = url.Split('?', 2);
			if(parts.Length > 1)
				foreach(string pair in parts[1].Split('&'))
				{
					string[] field = pair.Split('=', 2);
					fields[Uri.UnescapeDataString(field[0])] = field.Length > 1 ? Uri.UnescapeDataString(field[1]) : "";
				}
			switch(Path.GetFileName(parts[0]))
			{
				case "register.php": return (Register(fields), null, null, null);
				case "ES2.php": return Transfer(fields, upload);
				default: return (null, null, "404", "Not Found");
			}
		}

		/// <summary>A new name is registered. A known user (found by Facebook name first, then by name) gets
		/// the seconds since its last log, the device id it last logged from and its name; then the user's
		/// device id, log time and Facebook name are brought up to date.</summary>
		static string Register(Dictionary<string, string> fields)
		{
			string name = fields["name"], deviceId = fields["deviceId"];
			fields.TryGetValue("facebookName", out string facebookName);
			string file = Path.Combine(Dir, "users.txt");
			var users = File.Exists(file) ? File.ReadAllLines(file).Select(line => line.Split('\t')).ToList() : new List<string[]>();
			double now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
			string[] user = users.Find(u => facebookName != null && u[3] == facebookName) ?? users.Find(u => u[0] == name);
			string reply;
			if(user == null)
			{
				user = new[] { name, deviceId, "", "" };
				users.Add(user);
				reply = "User registered: " + name;
			}
			else
			{
				float logTime = (float)(now - double.Parse(user[2], CultureInfo.InvariantCulture));
				reply = "Log Time: " + logTime.ToString(CultureInfo.InvariantCulture) + ",Device Id: " + user[1] + ",Name: " + user[0];
			}
			user[1] = deviceId;
			user[2] = now.ToString(CultureInfo.InvariantCulture);
			user[3] = facebookName ?? user[3];
			Directory.CreateDirectory(Dir);
			File.WriteAllLines(file, users.Select(u => string.Join("\t", u)));
			return reply;
		}

		/// <summary>Stores an upload under its user, file name and tag, or gives back the stored bytes.</summary>
		static (string, byte[], string, string) Transfer(Dictionary<string, string> fields, byte[] upload)
		{
			string path = Path.Combine(Dir, "files", Uri.EscapeDataString(fields["webusername"]),
				Uri.EscapeDataString(fields["webfilename"]), Uri.EscapeDataString(fields["tag"]));
			if(upload != null)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, upload);
				return ("Uploaded", null, null, null);
			}
			if(!File.Exists(path))
				return (null, null, "404", "File not found");
			return (null, File.ReadAllBytes(path), null, null);
		}
	}
}
