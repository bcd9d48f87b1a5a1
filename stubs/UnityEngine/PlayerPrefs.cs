// Engine stand-in: PlayerPrefs in a text file (UNITY_PLAYERPREFS, default ./playerprefs.txt), written by Save and when
// the player quits, as the engine does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;

		static string Path
		{
			get { string f = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS"); return string.IsNullOrEmpty(f) ? "playerprefs.txt" : f; }
		}

		// One line a key: type (i, f, s), key and value, tab-separated and escaped.
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
				{
					prefs = new Dictionary<string, object>();
					foreach (string[] f in File.Exists(Path) ? File.ReadAllLines(Path).Select(l => l.Split('\t')) : new string[0][])
					{
						string v = Regex.Unescape(f[2]);
						prefs[Regex.Unescape(f[1])] = f[0] == "i" ? int.Parse(v) : f[0] == "f" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
					}
				}
				return prefs;
			}
		}

		static string Escape(object v)
		{
			string s = v is float ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : (string)v;
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return Prefs.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }
		public static void DeleteAll() { Prefs.Clear(); }

		public static void Save()
		{
			File.WriteAllLines(Path, Prefs.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" + Escape(kv.Value is int ? kv.Value.ToString() : kv.Value)));
		}
	}
}
