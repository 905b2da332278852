// Stands in for MiniJSON: Json.Serialize/Deserialize handing on to Newtonsoft.Json, with plain .NET values.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

		// Objects become Dictionary<string,object>, arrays List<object>, numbers long or double; bad JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try { return Plain(JsonConvert.DeserializeObject<JToken>(json, settings)); }
			catch (JsonException) { return null; }
		}

		static object Plain(JToken t)
		{
			if (t is JObject o) return o.Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
			if (t is JArray a) return a.Select(Plain).ToList();
			return (t as JValue)?.Value;
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}
	}
}
