using System.Collections;
using JsonFx.Json;

/// <summary>
/// JSON helpers over JsonFx: a value is written as JSON text, and a JSON object is read back as a
/// dictionary (objects as Dictionary&lt;string, object&gt;, arrays as object[], whole numbers as
/// int or long, other numbers as double).
/// </summary>
public static class JsonFxExtensions
{
    public static string ToJson(this object value)
    {
        return JsonWriter.Serialize(value);
    }

    /// <summary>
    /// Null when the text is empty or holds another JSON value than an object; malformed text throws.
    /// </summary>
    public static IDictionary DictionaryFromJson(this string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        return JsonReader.Deserialize(json) as IDictionary;
    }
}
