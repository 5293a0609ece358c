// Stand-in for SimpleJSON (JSON reader): parsing and writing are handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string text) => string.IsNullOrWhiteSpace(text) ? null : new JSONNode(JsonNode.Parse(text));
	}

	public class JSONNode
	{
		protected readonly JsonNode node;
		public JSONNode(JsonNode node) { this.node = node; }
		public JSONNode this[string key] => new JSONNode(node is JsonObject o && o.TryGetPropertyValue(key, out var v) ? v : null);
		public string Value => node is JsonValue v ? (v.TryGetValue(out string s) ? s : v.ToJsonString()) : "";
		public bool AsBool => bool.TryParse(Value, out bool b) ? b : Value != "";
		public JSONArray AsArray => new JSONArray(node);
		public override string ToString() => node?.ToJsonString() ?? "";
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		public JSONArray(JsonNode node) : base(node) { }
		public IEnumerator<JSONNode> GetEnumerator() => ((IEnumerable<JsonNode>)(node as JsonArray) ?? []).Select(n => new JSONNode(n)).GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
