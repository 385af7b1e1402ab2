// Stand-in for the Unity engine's application, scene loading, logging, saved preferences and resources:
// Application, Debug, PlayerPrefs (kept in a file under persistentDataPath), Resources and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Polish = 27, Portuguese = 28, Russian = 30, Spanish = 34, Vietnamese = 39, Unknown = 42 }

	public static class Application
	{
		internal static string s_strLoadedLevel = "";

		// Values the host or a test sets.
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// In Unity, internetReachability and systemLanguage are read-only and reported by the
		/// device; here both are plain fields.
		/// </summary>
		public static SystemLanguage systemLanguage = SystemLanguage.English;

		public static int targetFrameRate = -1;
		public static bool runInBackground;

		/// <summary>
		/// This is always true, whereas Unity gives false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }

		/// <summary>
		/// This is always false, whereas Unity gives true when the game runs in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }

		public static string dataPath { get { return EngineLoop.DataPath; } }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineLoop.PersistentDataPath);
				return EngineLoop.PersistentDataPath;
			}
		}

		public static string loadedLevelName { get { return s_strLoadedLevel; } }

		// The scene changes at the end of the frame.
		public static void LoadLevel(string name)
		{
			EngineLoop.s_strPendingLevel = name;
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			EngineLoop.s_strPendingLevel = name;
			EngineLoop.s_PendingOperation = new AsyncOperation();
			return EngineLoop.s_PendingOperation;
		}

		// Nothing is drawn: the screenshot is a blank picture of the screen's size.
		public static void CaptureScreenshot(string filename, int superSize = 1)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			Texture2D tex = new Texture2D(Screen.width * Math.Max(superSize, 1), Screen.height * Math.Max(superSize, 1));
			File.WriteAllBytes(path, tex.EncodeToPNG());
		}

		/// <summary>
		/// The address is only logged, whereas Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit()
		{
			EngineLoop.s_bQuit = true;
			foreach (MonoBehaviour b in Scene.Behaviours())
				if (Messages.Has(b, "OnApplicationQuit"))
					Messages.Call(b, "OnApplicationQuit");
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }

		/// <summary>
		/// The context object is ignored; in Unity it is highlighted in the editor when the message
		/// is selected.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }

		/// <summary>
		/// This does nothing, whereas Unity pauses the editor.
		/// </summary>
		public static void Break() { }
	}

	// Saved preferences: one file under persistentDataPath, written on each change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_vValues;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_vValues == null)
				{
					s_vValues = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] v = line.Split('\t');
							if (v.Length != 3)
								continue;
							string key = Unescape(v[1]);
							if (v[0] == "i")
								s_vValues[key] = int.Parse(v[2], CultureInfo.InvariantCulture);
							else if (v[0] == "f")
								s_vValues[key] = float.Parse(v[2], CultureInfo.InvariantCulture);
							else
								s_vValues[key] = Unescape(v[2]);
						}
				}
				return s_vValues;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else
					sb.Append(s[i]);
			}
			return sb.ToString();
		}

		// Forgets the values in memory: the next use reads the file again, as a new run does.
		internal static void Unload() { s_vValues = null; }

		static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in Values)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string value = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}

		public static void SetInt(string key, int value) { Set(key, value); }

		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_vBytes;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text)) { }

		internal TextAsset(byte[] bytes) { m_vBytes = bytes; }

		public string text { get { return Encoding.UTF8.GetString(m_vBytes); } }
	}

	// Loads assets by path: objects in EngineLoop.Assets, the game's Resources files as text, else a blank placeholder of the asked type.
	public static class Resources
	{
		static string FindFile(string path)
		{
			string dir = Path.Combine(EngineLoop.DataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir))
				return null;
			string name = Path.GetFileName(path);
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)
					return f;
			return null;
		}

		public static Object Load(string path) { return Load(path, null); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object o;
			if (EngineLoop.Assets.TryGetValue(path, out o) && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(o)))
				return o;
			if (systemTypeInstance == null || systemTypeInstance == typeof(TextAsset))
			{
				string file = FindFile(path);
				if (file != null)
				{
					TextAsset asset = new TextAsset(File.ReadAllBytes(file));
					asset.name = Path.GetFileNameWithoutExtension(file);
					return asset;
				}
			}
			if (systemTypeInstance == null || systemTypeInstance == typeof(TextAsset) || typeof(Component).IsAssignableFrom(systemTypeInstance) || systemTypeInstance == typeof(GameObject))
				return null;
			// When nothing is found, Unity returns null, but for types other than text, components
			// and game objects this stub returns a blank object named after the path.
			Object placeholder = (Object)Activator.CreateInstance(systemTypeInstance, true);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> v = new List<T>();
			foreach (KeyValuePair<string, Object> p in EngineLoop.Assets)
				if ((p.Key == path || p.Key.StartsWith(path + "/")) && p.Value is T)
					v.Add((T)p.Value);
			return v.ToArray();
		}

		/// <summary>
		/// This only looks the path up through Load, whereas Unity reads the engine's own built-in
		/// resources.
		/// </summary>
		public static Object GetBuiltinResource(Type type, string path) { return Load(path, type); }

		/// <summary>
		/// This does nothing, whereas Unity frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
	}
}
