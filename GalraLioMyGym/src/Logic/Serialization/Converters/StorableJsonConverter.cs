/*
 * Writes a StorableType as its Id and reads a string token back through Storable.AsStorableType. A
 * null token reads as null, and any other token throws.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class StorableJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The direct cast requires a StorableType value; anything else throws here.
            StorableType storableType = (StorableType)value;
            writer.WriteValue(storableType.Id);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            else if (reader.TokenType == JsonToken.String)
            {
                string @string = reader.Value as string;
                return Storable.AsStorableType(@string);
            }
            else throw new JsonReaderException($"Unexpected token type: {reader.TokenType}.");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Exercise);
        }
    }
}
