// Stand-in for Unity's PlayerPrefs (UnityEngine): typed keys in memory, kept in the JSON file that PLAYERPREFS_FILE names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

public static class PlayerPrefs {
	static Dictionary<string, object> keys;

	static string FilePath { get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"); } }
	static Dictionary<string, object> Keys {
		get {
			if (keys != null) return keys;
			keys = new Dictionary<string, object>();
			string path = FilePath;
			if (string.IsNullOrEmpty(path) || !File.Exists(path)) return keys;
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path))) {
				foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
					JsonElement v = p.Value;
					if (v.ValueKind == JsonValueKind.String) keys[p.Name] = v.GetString();
					else if (v.ValueKind == JsonValueKind.Number) {
						string raw = v.GetRawText();
						if (raw.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0) keys[p.Name] = v.GetSingle(); else keys[p.Name] = v.GetInt32();
					}
				}
			}
			return keys;
		}
	}

	internal static void Reload() { keys = null; }

	public static void SetInt(string key, int value) { Keys[key] = value; }
	public static void SetFloat(string key, float value) { Keys[key] = value; }
	public static void SetString(string key, string value) { Keys[key] = value; }
	public static int GetInt(string key) { return GetInt(key, 0); }
	public static int GetInt(string key, int defaultValue) { object v; return Keys.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
	public static float GetFloat(string key) { return GetFloat(key, 0f); }
	public static float GetFloat(string key, float defaultValue) {
		object v;
		if (!Keys.TryGetValue(key, out v)) return defaultValue;
		return v is float ? (float)v : v is int ? (int)v : defaultValue;
	}
	public static string GetString(string key) { return GetString(key, ""); }
	public static string GetString(string key, string defaultValue) { object v; return Keys.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	public static bool HasKey(string key) { return Keys.ContainsKey(key); }
	public static void DeleteKey(string key) { Keys.Remove(key); }
	public static void DeleteAll() { Keys.Clear(); }

	/// <summary>
	/// Prefs reach disk only through this call and only when PLAYERPREFS_FILE is set; Unity also
	/// writes prefs when the application quits.
	/// </summary>
	public static void Save() {
		string path = FilePath;
		if (string.IsNullOrEmpty(path)) return;
		using (MemoryStream ms = new MemoryStream()) {
			using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true })) {
				w.WriteStartObject();
				foreach (KeyValuePair<string, object> p in Keys) {
					if (p.Value is string) w.WriteString(p.Key, (string)p.Value);
					else if (p.Value is int) w.WriteNumber(p.Key, (int)p.Value);
					else {
						string f = ((float)p.Value).ToString("R", CultureInfo.InvariantCulture);
						w.WritePropertyName(p.Key);
						w.WriteRawValue(f.IndexOfAny(new[] { '.', 'E' }) >= 0 ? f : f + ".0");
					}
				}
				w.WriteEndObject();
			}
			File.WriteAllBytes(path, ms.ToArray());
		}
	}

	internal static IEnumerable<KeyValuePair<string, object>> All() { return Keys; }
}

}
