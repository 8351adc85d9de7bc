// Stands in for the Prime31 plugins' JSON helpers (and the P31RestKit namespace), through System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Prime31
{
	public static class JsonExtensions
	{
		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			Hashtable table = JsonParser.jsonDecode(json) as Hashtable;
			if (table == null)
				return null;
			Dictionary<string, object> dict = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in table)
				dict[(string)entry.Key] = entry.Value;
			return dict;
		}
	}

	public static class JsonParser
	{
		/// <summary>
		/// Objects come back as Hashtable, arrays as ArrayList, numbers as double; null when the text is no JSON.
		/// </summary>
		public static object jsonDecode(string json)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Convert(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object Convert(JsonElement element)
		{
			switch (element.ValueKind)
			{
			case JsonValueKind.Object:
				Hashtable table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject())
					table[property.Name] = Convert(property.Value);
				return table;
			case JsonValueKind.Array:
				ArrayList list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray())
					list.Add(Convert(item));
				return list;
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}
	}
}

namespace P31RestKit { internal static class Placeholder { } }
