/*
 * Converts a List<ICurrency> to and from a JSON array of objects that each hold a "type" string
 * and an "amount". Writing emits both fields for every currency. Reading loads the whole array and
 * picks Coins, Platinum or FitBucks for each element from its type string. Each element is then
 * deserialized on its own, so the concrete class's own JSON mapping applies. Any other type string
 * throws, and the whole list is lost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Currencies;

namespace GalraLio.MyGym.Network.Messages
{
    public class CurrenciesListJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value,
            JsonSerializer serializer)
        {
            List<ICurrency> currencies = (List<ICurrency>) value;
            
            writer.WriteStartArray();
            foreach (ICurrency currency in currencies)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("type");
                // The type is written as its ToString name, and ReadJson matches those same names,
                // so the two directions agree only while the names stay in step.
                serializer.Serialize(writer, currency.Type.ToString());
                writer.WritePropertyName("amount");
                serializer.Serialize(writer, currency.Amount);
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType,
            object existingValue, JsonSerializer serializer)
        {
            List<ICurrency> gifts = new List<ICurrency>();
            
            JToken giftsArray = JToken.ReadFrom(reader);
            foreach (JToken token in giftsArray.ToList())
            {
                // Lower-case "type" is tried first, then "Type"; if neither is present the value
                // is null, which falls to the default branch and throws.
                switch (token.Value<string>("type") ?? token.Value<string>("Type"))
                {
                    case "Coins":
                        // token.ToString re-serializes the element, and JsonConvert parses it with
                        // default settings rather than with the serializer passed in.
                        gifts.Add(JsonConvert.DeserializeObject<Coins>(token.ToString()));
                        break;
                    case "Platinum":
                        gifts.Add(JsonConvert.DeserializeObject<Platinum>(token.ToString()));
                        break;
                    case "FitBucks":
                        gifts.Add(JsonConvert.DeserializeObject<FitBucks>(token.ToString()));
                        break;
                    default:
                        throw new Exception("Bad currency type");
                }
            }
            return gifts;
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact List<ICurrency> type matches; NewsMessage attaches this converter to
            // its property by attribute.
            return (objectType == typeof(List<ICurrency>));
        }
    }
}
