/*
 * Stores an EstateType in JSON as its integer id and turns the id back into the instance held by
 * the EstateTypeProvider of the serializer context. Null is written and read as null.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Estate;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class EstateTypeJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            EstateType estateType = value as EstateType;
            if (estateType != null)
            {
                writer.WriteValue(estateType.id);
            }
            else
            {
                writer.WriteNull();
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Integer)
            {
                // Json.NET gives integer tokens as 64-bit values; Convert.ToInt32 throws
                // OverflowException outside int range.
                int id = Convert.ToInt32(reader.Value);

                if (serializer.Context.Context != null &&
                    serializer.Context.Context is ISaveGameConverterProvider)
                {
                    ISaveGameConverterProvider converterProvider =
                        (ISaveGameConverterProvider)serializer.Context.Context;
                    EstateType estateType = converterProvider.EstateTypeProvider.GetEstateType(id);
                    // An unknown id throws rather than reading as null, so a save can't silently
                    // lose estate types.
                    if (estateType != null) return estateType;

                    throw new JsonReaderException($"Cannot find Estate Type with id: {id}.");
                }

                // Any context other than an ISaveGameConverterProvider fails the read.
                throw new JsonReaderException($"Wrong serializer context: {serializer.Context.Context}.");
            }
            else if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            else
            {
                throw new JsonReaderException($"Unexpected token type: {reader.TokenType}.");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(EstateType);
        }
    }
}
