// Stand-in for UnityEngine.PlayerPrefs (Unity 5.4 API): typed values in memory. Save writes them to FilePath (a
// stand-in addition, null by default: nothing is written); setting FilePath loads that file if it exists.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string filePath;

		public static string FilePath
		{
			get { return filePath; }
			set
			{
				filePath = value;
				values.Clear();
				if(value == null || !File.Exists(value)) return;
				foreach(KeyValuePair<string, string[]> e in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(value)))
				{
					string v = e.Value[1];
					values[e.Key] = e.Value[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
						: e.Value[0] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			}
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			if(filePath == null) return;
			var saved = new Dictionary<string, string[]>();
			foreach(KeyValuePair<string, object> e in values)
			{
				string type = e.Value is int ? "int" : e.Value is float ? "float" : "string";
				saved[e.Key] = new[] { type, e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : System.Convert.ToString(e.Value, CultureInfo.InvariantCulture) };
			}
			File.WriteAllText(filePath, JsonSerializer.Serialize(saved));
		}

		internal static void Reset()
		{
			values.Clear();
			filePath = null;
		}
	}
}
