// Stand-in for the JsonFx serializer: reads JSON back into objects through System.Text.Json, with the
// same rules as JsonWriter.
using System;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		/// <summary>Empty text gives the type's default.</summary>
		public static T Deserialize<T>(string _value)
		{
			if (string.IsNullOrWhiteSpace(_value))
				return default(T);
			return JsonSerializer.Deserialize<T>(_value, JsonWriter.options);
		}

		public static object Deserialize(string _value, Type _type)
		{
			if (string.IsNullOrWhiteSpace(_value))
				return null;
			return JsonSerializer.Deserialize(_value, _type, JsonWriter.options);
		}
	}
}
