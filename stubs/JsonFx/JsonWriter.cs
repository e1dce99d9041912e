// Stand-in for the JsonFx serializer: writes an object as JSON through System.Text.Json, with its
// public fields and properties, enums by name, and members marked [JsonIgnore] left out.
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		/// <summary>Shared with JsonReader, so that what is written reads back the same.</summary>
		internal static readonly JsonSerializerOptions options = createOptions();

		public static string Serialize(object _value)
		{
			if (_value == null)
				return "null";
			return JsonSerializer.Serialize(_value, _value.GetType(), options);
		}

		private static JsonSerializerOptions createOptions()
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(removeIgnoredMembers);

			JsonSerializerOptions jsonOptions = new JsonSerializerOptions();
			jsonOptions.TypeInfoResolver = resolver;
			jsonOptions.IncludeFields = true;
			jsonOptions.DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull;
			jsonOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals;
			jsonOptions.ReadCommentHandling = JsonCommentHandling.Skip;
			jsonOptions.AllowTrailingCommas = true;
			jsonOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
			jsonOptions.Converters.Add(new JsonStringEnumConverter());
			return jsonOptions;
		}

		private static void removeIgnoredMembers(JsonTypeInfo _typeInfo)
		{
			if (_typeInfo.Kind != JsonTypeInfoKind.Object)
				return;

			for (int i = _typeInfo.Properties.Count - 1; i >= 0; i--)
			{
				ICustomAttributeProvider member = _typeInfo.Properties[i].AttributeProvider;
				if (member != null && member.IsDefined(typeof(JsonIgnoreAttribute), true))
					_typeInfo.Properties.RemoveAt(i);
			}
		}
	}
}
