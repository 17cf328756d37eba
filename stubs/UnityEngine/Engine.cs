// Stand-in for Unity's engine services: time, log, application, screen, settings, input, physics, cameras,
// renderers and resources (the engine is not rebuilt; plain stand-in that lets the game's code run).
// Settings: GAME_DATA_DIR (persistent data path), GAME_DEVICE_ID (device unique identifier).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		internal static float now, scale = 1;
		public static float time { get { return now; } }
		public static float timeScale { get { return scale; } set { scale = value; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Host.errors.Add(message + ""); Console.WriteLine("ERROR: " + message); }
	}

	public enum RuntimePlatform { OSXEditor, WindowsEditor, OSXWebPlayer, WindowsWebPlayer, Android }

	public enum SystemLanguage { English }

	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if(string.IsNullOrEmpty(dir))
					dir = Path.Combine(Path.GetTempPath(), "tap-rpg-data");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}
		/// <summary>
		/// Always Android here, whereas Unity reports the platform the game is running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static void LoadLevel(string name) { Host.sceneToLoad = name; }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return Environment.GetEnvironmentVariable("GAME_DEVICE_ID") ?? "device-" + Environment.MachineName; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280x720 here, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	/// <summary>Kept in the file PlayerPrefs.txt under the persistent data path, one key=value a line.</summary>
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Read()
		{
			var prefs = new Dictionary<string, string>();
			if(File.Exists(FilePath))
				foreach(var line in File.ReadAllLines(FilePath))
				{
					int i = line.IndexOf('=');
					if(i > 0)
						prefs[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
				}
			return prefs;
		}
		public static bool HasKey(string key) { return Read().ContainsKey(key); }
		public static string GetString(string key) { return Read().TryGetValue(key, out var v) ? v : ""; }
		public static void SetString(string key, string value)
		{
			var prefs = Read();
			prefs[key] = value;
			File.WriteAllLines(FilePath, prefs.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
		}
	}

	public static class Input
	{
		internal static bool down, up;
		internal static Vector3 position;
		public static Vector3 mousePosition { get { return position; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
	}

	public class Collider : Component
	{
		public Bounds bounds { get { return new Bounds(transform.position, new Vector3(1, 1, 0)); } }
	}

	public class BoxCollider : Collider { }

	public class Collider2D : Behaviour
	{
		public Bounds bounds { get { return new Bounds(transform.position, new Vector3(1, 1, 0)); } }
	}

	public class PolygonCollider2D : Collider2D { }

	/// <summary>A ray hits what the host's tap is on.</summary>
	public static class Physics
	{
		/// <summary>
		/// The ray is ignored: the only hit is the tapped object, which gets a collider if it lacks
		/// one. Unity tests the ray against colliders.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var go = Host.tapped;
			if(go == null || !go.activeInHierarchy)
				return new RaycastHit[0];
			var col = (Collider)go.Find(typeof(Collider)) ?? go.AddComponent<BoxCollider>();
			return new[] { new RaycastHit { hit = col } };
		}
	}

	public static class Physics2D
	{
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
		{
			var go = Host.tapped;
			if(go == null || !go.activeInHierarchy)
				return new RaycastHit2D[0];
			var col = (Collider2D)go.Find(typeof(Collider2D)) ?? go.AddComponent<PolygonCollider2D>();
			return new[] { new RaycastHit2D { hit = col } };
		}
	}

	/// <summary>Orthographic: a world unit is Screen.height / (2 * orthographicSize) pixels, centred on the camera.</summary>
	public class Camera : Behaviour
	{
		public float depth;
		public Color backgroundColor;
		public float orthographicSize = 5;

		public static Camera main
		{
			get
			{
				// Chosen by name, falling back to any camera, whereas Unity uses the first enabled
				// camera tagged MainCamera.
				var cams = FindObjectsOfType(typeof(Camera)).Cast<Camera>().ToList();
				return cams.FirstOrDefault(c => c.name == "Main Camera") ?? cams.FirstOrDefault();
			}
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		float Ppu { get { return Screen.height / (2 * orthographicSize); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var c = transform.position;
			return new Vector3((p.x - c.x) * Ppu + pixelWidth / 2f, (p.y - c.y) * Ppu + pixelHeight / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			var c = transform.position;
			return new Vector3((s.x - pixelWidth / 2f) / Ppu + c.x, (s.y - pixelHeight / 2f) / Ppu + c.y, s.z + c.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var s = WorldToScreenPoint(p);
			return new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z);
		}

		internal Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }

		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(ViewportToScreenPoint(v)); }

		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(s)); }
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
	}

	public class Animator : Behaviour
	{
		public float speed = 1;
	}

	public class TextAsset : Object
	{
		internal string content;
		public string text { get { return content; } }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine
	{
		internal bool done;
	}

	/// <summary>
	/// InputFiles/X: the text of Resources/InputFiles/X.csv next to the program. SkeletonData/X: a placeholder
	/// skeleton. Anything else (prefabs): a placeholder prefab asset holding the component named like the last
	/// part of the path, when the game has such a type.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			if(loaded.TryGetValue(path, out var cached) && cached)
				return cached;
			var last = path.Substring(path.LastIndexOf('/') + 1);
			Object result;
			if(path.StartsWith("InputFiles/"))
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".csv");
				result = File.Exists(file) ? new TextAsset { name = last, content = File.ReadAllText(file) } : null;
			}
			else if(path.StartsWith("SkeletonData/"))
				result = Host.SkeletonData(last);
			else
			{
				var go = Host.Placeholder(last, null, true);
				var type = Host.FindType(last);
				if(type != null)
					go.AddComponent(type);
				result = go;
			}
			loaded[path] = result;
			return result;
		}
	}
}
