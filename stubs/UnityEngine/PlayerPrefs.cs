// Stand-in for UnityEngine.PlayerPrefs (Unity engine), written from the game's calls: kept in the file
// PlayerPrefs.txt under Application.persistentDataPath, one "type key value" line each, written on each Set.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string FilePath
		{
			get { return Path.Combine(Engine.dataPath, "PlayerPrefs.txt"); }
		}

		internal static void Reset()
		{
			prefs = null;
		}

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null)
					return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] f = line.Split('\t');
						string v = Unescape(f[2]);
						prefs[Unescape(f[1])] = f[0] == "i" ? int.Parse(v, CultureInfo.InvariantCulture) : f[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				return prefs;
			}
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			return System.Text.RegularExpressions.Regex.Unescape(s);
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			Save();
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Prefs.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Prefs.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllLines(FilePath, Prefs.Select(p => (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Escape(p.Key) + "\t"
				+ Escape(p.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}
	}
}
