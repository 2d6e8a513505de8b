using System.Collections;
using JsonFx.Json;

/// <summary>
/// JSON helpers over JsonFx: a dictionary is written as a JSON object, and a JSON object is read
/// back as a dictionary (nested objects as dictionaries, arrays as lists).
/// </summary>
public static class JsonFxExtensions
{
    public static string ToJson(this IDictionary data)
    {
        return JsonWriter.Serialize(data);
    }

    /// <summary>
    /// Null when the text holds another JSON value than an object; malformed text throws.
    /// </summary>
    public static IDictionary DictionaryFromJson(this string json)
    {
        return JsonReader.Deserialize(json) as IDictionary;
    }
}
