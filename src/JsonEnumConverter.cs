/*
 * Converts bool, int and enum values to and from JSON text. Writing emits the value's ToString as
 * a string, and reading parses the token's text back into the target type. An empty or missing
 * token yields the type's default value instead of throwing.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

/// <summary>
/// json과 enum간에 변환 처리.
/// </summary>
public class JsonEnumConverter : JsonConverter
{
	/// <summary>
	/// bool, int 타입은 null 값 처리를 위해서 string 타입으로 변경
	/// </summary>
	/// <param name="objectType"></param>
	/// <returns></returns>
    public override bool CanConvert(Type objectType)
    {
		if (typeof(bool) == objectType)
			return true;

		if (typeof(int) == objectType)
			return true;

        return objectType.IsEnum;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToString());
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var str = string.Empty;
        if (reader.Value != null)
        {
            str = reader.Value.ToString();
        }

        // An empty token becomes Activator.CreateInstance(objectType), which is the value-type
        // default: false for bool, 0 for int, the zero member for an enum.
        if (string.IsNullOrEmpty(str))
        {
            return Activator.CreateInstance(objectType);
        }
		
		if (typeof(bool) == objectType)
		{
			if (string.IsNullOrEmpty(str))
				return false;

			return bool.Parse(str);
		}
		
		if (typeof(int) == objectType)
		{
			if (string.IsNullOrEmpty(str))
				return 0;

			return int.Parse(str);
		}
		
		if (typeof(float) == objectType)
		{
			if (string.IsNullOrEmpty(str))
				return 0f;

			return float.Parse(str);
		}
		
        if (objectType.IsEnum)
        {
			if (string.IsNullOrEmpty(str))
				return 0;

            // Enum.Parse accepts a member name, such as the text WriteJson wrote, or a numeric
            // string; an undefined name throws.
            return Enum.Parse(objectType, str);
        }

		return str;
    }
}
