/*
 * Reads a Message of the right subclass by loading the JSON object, reading its "type" field and
 * parsing the whole object again as EquipmentBroken, EquipmentFixed, ChristmasGift or News
 * message. Writing throws NotImplementedException.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Modules.Xmas.Network;

namespace GalraLio.MyGym.Network.Messages
{
    public class MessageJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value,
            JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            JObject dynamicData = JObject.Load(reader);
            JToken dataType = dynamicData["type"];
            // The full object, type field included, is turned back into text so JsonConvert can
            // bind it to the chosen subclass's own JsonProperty names, using default settings.
            string dataJson = dynamicData.ToString();
            
            switch (dataType.Value<string>())
            {
                case "EquipmentBroken":
                    return JsonConvert.DeserializeObject<EquipmentBrokenMessage>(dataJson);
                case "EquipmentFixed":
                    return JsonConvert.DeserializeObject<EquipmentFixedMessage>(dataJson);
                case "ChristmasGift":
                    return JsonConvert.DeserializeObject<ChristmasGiftMessage>(dataJson);
                case "NewsMessage":
                    return JsonConvert.DeserializeObject<NewsMessage>(dataJson);
                default:
                    // Any type string not listed throws, so the caller must handle this exception.
                    throw new Exception("Bad message type");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact Message type, not its subclasses.
            return (objectType == typeof(Message));
        }
    }
}
