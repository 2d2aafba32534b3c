// Stand-in for the outside JSON helper MiniJSON: Deserialize gives Dictionary<string, object>,
// List<object>, string, long, double, bool or null (null for invalid text), and Serialize writes
// those back; both hand on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Converts between JSON text and plain values: Deserialize walks the tree parsed by
	/// System.Text.Json through ToObject, and Serialize feeds a Utf8JsonWriter through Write, both
	/// recursing into objects and arrays.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using var document = JsonDocument.Parse(json);
				return ToObject(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
				case JsonValueKind.Array: return e.EnumerateArray().Select(ToObject).ToList();
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string Serialize(object obj)
		{
			using var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(writer, obj);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		static void Write(Utf8JsonWriter w, object value)
		{
			switch (value)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case IDictionary d:
					w.WriteStartObject();
					foreach (DictionaryEntry entry in d)
					{
						w.WritePropertyName(entry.Key.ToString());
						Write(w, entry.Value);
					}
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (var item in list) Write(w, item);
					w.WriteEndArray();
					break;
				case float f: w.WriteNumberValue(f); break;
				case double n: w.WriteNumberValue(n); break;
				case decimal m: w.WriteNumberValue(m); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				default:
					if (value.GetType().IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(value));
					else w.WriteStringValue(value.ToString());
					break;
			}
		}
	}
}
