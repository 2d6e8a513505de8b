// Stand-in for JsonFx.Json.JsonWriter (the JsonFx JSON library): writes through Newtonsoft.Json.
// Enums are written by name, as JsonFx writes them.
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        private static readonly JsonSerializerSettings sm_settings = CreateSettings();

        private static JsonSerializerSettings CreateSettings()
        {
            var settings = new JsonSerializerSettings();
            settings.Formatting = Formatting.None;
            settings.Converters.Add(new StringEnumConverter());
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Error;
            return settings;
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, sm_settings);
        }
    }
}
