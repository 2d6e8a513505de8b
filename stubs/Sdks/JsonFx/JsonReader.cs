// Stand-in for JsonFx.Json.JsonReader (the JsonFx JSON library): parses through Newtonsoft.Json.
// Objects come back as Dictionary<string, object>, arrays as object[], whole numbers as int
// (long when they do not fit), other numbers as double, as JsonFx gives them.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonFx.Json
{
    public class JsonReader
    {
        private readonly string m_input;

        public JsonReader(string input)
        {
            m_input = input;
        }

        public object Deserialize()
        {
            if (m_input == null)
            {
                throw new ArgumentNullException("input");
            }

            using (var textReader = new JsonTextReader(new StringReader(m_input)))
            {
                textReader.DateParseHandling = DateParseHandling.None;
                textReader.FloatParseHandling = FloatParseHandling.Double;
                JToken token = JToken.ReadFrom(textReader);
                if (textReader.Read())
                {
                    throw new JsonReaderException("Unexpected text after the JSON value.");
                }
                return ToPlain(token);
            }
        }

        public static object Deserialize(string value)
        {
            return new JsonReader(value).Deserialize();
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dict[property.Name] = ToPlain(property.Value);
                    }
                    return dict;
                case JTokenType.Array:
                    var array = (JArray)token;
                    var items = new object[array.Count];
                    for (int i = 0; i < items.Length; i++)
                    {
                        items[i] = ToPlain(array[i]);
                    }
                    return items;
                case JTokenType.Integer:
                    object raw = ((JValue)token).Value;
                    if (raw is long)
                    {
                        long l = (long)raw;
                        if (l >= int.MinValue && l <= int.MaxValue)
                        {
                            return (int)l;
                        }
                        return l;
                    }
                    return Convert.ToDouble(raw);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean:
                    return (bool)((JValue)token).Value;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value == null ? null : ((JValue)token).Value.ToString();
            }
        }
    }
}
