/*
 * Reads feature configs from JSON; writing is not supported and throws. ReadJson loads the object,
 * reads its "type" field, and deserializes the lowercased JSON into the matching concrete class.
 * Only "window" entries give a config. A window entry whose window comes out as NoWindow yields
 * null, and so does any other type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace GalraLio.MyGym.Logic.Configs
{
    public abstract class FeatureConfig
    {
    }

    public class WindowFeatureConfig : FeatureConfig
    {
        [JsonProperty("window")]
        [JsonConverter(typeof(GalraLio.Utils.WindowTypeErrorConverter))]
        public View.UI.WindowType Window { get; private set; }

        [JsonProperty("key")]
        public string Key { get; private set; }
    }

    public class FeatureConfigConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);
            var type = jsonObject["type"];
            // The whole object, keys and values alike, is lowercased before deserializing, so Key
            // comes out lowercase; the switch uses the original "type" token.
            var json = jsonObject.ToString().ToLower();

            switch (type.Value<string>())
            {
                case "window":
                    var windowFeature = JsonConvert.DeserializeObject<WindowFeatureConfig>(json);
                    if (windowFeature.Window is GalraLio.MyGym.View.UI.WindowTypes.NoWindow)
                    {
                        return null;
                    }
                    return windowFeature;

                default:
                    return null;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(FeatureConfig);
        }

    }
}
