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
						prefs[f[1]] = f[0] == "i" ? int.Parse(f[2], CultureInfo.InvariantCulture) : (object)float.Parse(f[2], CultureInfo.InvariantCulture);
					}
				return prefs;
			}
		}

		static void Set(string key, object value)
		{
			Prefs[key] = value;
			// Here the whole store is written to the file on every Set; Unity keeps changes in
			// memory until PlayerPrefs.Save or quitting.
			File.WriteAllLines(FilePath, Prefs.Select(p => (p.Value is int ? "i" : "f") + "\t" + p.Key + "\t" + System.Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
	}
}
