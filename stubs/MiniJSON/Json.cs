// Stand-in for MiniJSON (and OneSignal's copy, OneSignalPush.MiniJSON): hands on to System.Text.Json, objects as Dictionary<string,object>, arrays as List<object>, whole numbers as long.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON {
	public static class Json {
		/// <summary>Null when the text is not JSON, as MiniJSON answers.</summary>
		public static object Deserialize(string json) {
			if (json == null) return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Convert(JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				Dictionary<string, object> d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
				return d;
			case JsonValueKind.Array:
				List<object> l = new List<object>();
				foreach (JsonElement v in e.EnumerateArray()) l.Add(Convert(v));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				// Here an exponent such as 1e3 gives a double (1000.0), and an integer too large
				// for long also gives a double; MiniJSON only checks for a dot, so both would give
				// 0.
				if (e.GetRawText().IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && e.TryGetInt64(out n)) return n;
				return e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}

		/// <summary>Dictionaries, lists, strings, numbers, bools and null; anything else is written as its ToString().</summary>
		public static string Serialize(object obj) {
			using (MemoryStream ms = new MemoryStream()) {
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
					Write(w, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v) {
			if (v == null) w.WriteNullValue();
			else if (v is string) w.WriteStringValue((string)v);
			else if (v is bool) w.WriteBooleanValue((bool)v);
			else if (v is IDictionary) {
				w.WriteStartObject();
				foreach (DictionaryEntry de in (IDictionary)v) { w.WritePropertyName(de.Key.ToString()); Write(w, de.Value); }
				w.WriteEndObject();
			} else if (v is IList) {
				w.WriteStartArray();
				foreach (object o in (IList)v) Write(w, o);
				w.WriteEndArray();
			} else if (v is char) w.WriteStringValue(v.ToString());
			else if (v is float && float.IsFinite((float)v)) w.WriteNumberValue((float)v);
			else if (v is double && double.IsFinite((double)v)) w.WriteNumberValue((double)v);
			else if (v is decimal) w.WriteNumberValue((decimal)v);
			else if (v is int || v is uint || v is long || v is sbyte || v is byte || v is short || v is ushort) w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else if (v is ulong) w.WriteNumberValue((ulong)v);
			else w.WriteStringValue(v.ToString());
		}
	}
}

namespace OneSignalPush.MiniJSON {
	public static class Json {
		public static string Serialize(object obj) { return global::MiniJSON.Json.Serialize(obj); }
	}
}
