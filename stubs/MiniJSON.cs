// Stands in for the MiniJSON plug-in (jsonDecode/jsonEncode and the toJson() extension), handing on to Newtonsoft.Json.
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class MiniJSON {
	/// <summary>
	/// Objects become Hashtable, arrays ArrayList, every number a double; empty or unreadable text gives null.
	/// </summary>
	public static object jsonDecode(string json) {
		if (string.IsNullOrEmpty(json)) {
			return null;
		}
		try {
			using (JsonTextReader reader = new JsonTextReader(new StringReader(json))) {
				reader.DateParseHandling = DateParseHandling.None;
				reader.FloatParseHandling = FloatParseHandling.Double;
				JToken token = JToken.ReadFrom(reader);
				if (reader.Read()) {
					return null;
				}
				return ToPlain(token);
			}
		} catch (JsonException) {
			return null;
		}
	}

	public static string jsonEncode(object json) {
		return JsonConvert.SerializeObject(json);
	}

	static object ToPlain(JToken token) {
		switch (token.Type) {
		case JTokenType.Object:
			Hashtable table = new Hashtable();
			foreach (JProperty p in ((JObject)token).Properties()) {
				table[p.Name] = ToPlain(p.Value);
			}
			return table;
		case JTokenType.Array:
			ArrayList list = new ArrayList();
			foreach (JToken item in (JArray)token) {
				list.Add(ToPlain(item));
			}
			return list;
		case JTokenType.Integer:
		case JTokenType.Float:
			return (double)token;
		case JTokenType.Boolean:
			return (bool)token;
		case JTokenType.Null:
			return null;
		default:
			return (string)token;
		}
	}
}

public static class MiniJsonExtensions {
	public static string toJson(this Hashtable obj) {
		return MiniJSON.jsonEncode(obj);
	}
}
