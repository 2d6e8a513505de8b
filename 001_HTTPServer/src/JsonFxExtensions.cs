using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// JSON text to and from plain dictionaries: objects become Dictionary&lt;string, object&gt;,
/// arrays object[], whole numbers int (long when too big), other numbers double.
/// </summary>
public static class JsonFxExtensions
{
    public static string ToJson(this object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    /// <summary>
    /// Null when the text is not a JSON object.
    /// </summary>
    public static IDictionary DictionaryFromJson(this string json)
    {
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        JToken token = JToken.Parse(json);
        return ToPlain(token) as IDictionary;
    }

    private static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JProperty property in ((JObject)token).Properties())
                {
                    dict[property.Name] = ToPlain(property.Value);
                }
                return dict;
            case JTokenType.Array:
                JArray array = (JArray)token;
                object[] items = new object[array.Count];
                for (int i = 0; i < items.Length; ++i)
                {
                    items[i] = ToPlain(array[i]);
                }
                return items;
            case JTokenType.Integer:
                long number = token.Value<long>();
                if (number >= int.MinValue && number <= int.MaxValue)
                {
                    return (int)number;
                }
                return number;
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return token.ToString();
        }
    }
}
