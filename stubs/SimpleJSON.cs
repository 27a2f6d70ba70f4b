// Stand-in for SimpleJSON, the JSON library the game ships with (not served by NuGet); parsing is handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument document = JsonDocument.Parse(text))
				return From(document.RootElement);
		}

		static JSONNode From(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var obj = new JSONClass();
					foreach (JsonProperty property in element.EnumerateObject()) obj.Add(property.Name, From(property.Value));
					return obj;
				case JsonValueKind.Array:
					var array = new JSONArray();
					foreach (JsonElement item in element.EnumerateArray()) array.Add(From(item));
					return array;
				case JsonValueKind.String:
					return new JSONData(element.GetString());
				default:
					return new JSONData(element.GetRawText());
			}
		}
	}

	public class JSONNode
	{
		public virtual JSONNode this[string key] { get { return null; } }
		public virtual JSONNode this[int index] { get { return null; } }
		public virtual string Value { get { return ""; } }
		public virtual int Count { get { return 0; } }

		public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : (int)AsFloat; } }
		public float AsFloat { get { float v; return float.TryParse(Value, NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : 0; } }
		public bool AsBool { get { return Value == "true"; } }
	}

	public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
	{
		Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

		/// <summary>
		/// A missing key gives null here, whereas SimpleJSON returns a lazy creator node. A chained
		/// lookup such as node["a"]["b"] therefore throws here where SimpleJSON would not.
		/// </summary>
		public override JSONNode this[string key] { get { JSONNode node; return items.TryGetValue(key, out node) ? node : null; } }
		public override int Count { get { return items.Count; } }

		public void Add(string key, JSONNode node) { items[key] = node; }
		public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class JSONArray : JSONNode
	{
		List<JSONNode> items = new List<JSONNode>();

		/// <summary>
		/// An index past the end also gives null here rather than SimpleJSON's lazy creator.
		/// </summary>
		public override JSONNode this[int index] { get { return index < items.Count ? items[index] : null; } }
		public override int Count { get { return items.Count; } }

		public void Add(JSONNode node) { items.Add(node); }
	}

	public class JSONData : JSONNode
	{
		string value;

		public JSONData(string value) { this.value = value; }

		public override string Value { get { return value; } }
	}
}
