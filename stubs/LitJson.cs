// Stand-in for LitJson, handing on to System.Text.Json: public fields included, [JsonIgnore] honoured.
using System;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace LitJson {
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnore : Attribute { }

	public static class JsonMapper {
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			IncludeFields = true,
			TypeInfoResolver = new DefaultJsonTypeInfoResolver {
				Modifiers = { info => {
					for (int i = info.Properties.Count - 1; i >= 0; i--)
						if (info.Properties[i].AttributeProvider.IsDefined(typeof(JsonIgnore), true))
							info.Properties.RemoveAt(i);
				} }
			}
		};
		public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType(), options); }
		public static T ToObject<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
	}
}
