/*
 * Reads polymorphic message JSON by checking its type field and building the matching concrete
 * message; writing is not supported.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Messages;

namespace GalraLio.MyGym.Network.Messages
{
    public class MessageJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject item = JObject.Load(reader);
            JToken type = item["type"];
            // Serializes the loaded object back to text and deserializes it as the concrete
            // subclass. CanConvert matches only Message itself, so this second pass does not
            // re-enter this converter.
            string jsonString = item.ToString();
            switch (type.Value<string>())
            {
                case "EquipmentBroken":
                    return JsonConvert.DeserializeObject<EquipmentBrokenMessage>(jsonString);
                case "EquipmentFixed":
                    return JsonConvert.DeserializeObject<EquipmentFixedMessage>(jsonString);
                default:
                    // Any type other than the two known names fails the whole read.
                    throw new Exception("Bad message type");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Message);
        }
    }
}
