/*
 * Stores an Exercise in JSON as its integer id and resolves the id back through the
 * ExerciseProvider of the serializer context. Null maps to null both ways.
 */
using System;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class ExerciseJsonConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Exercise exercise = value as Exercise;
            if (exercise != null)
            {
                writer.WriteValue(exercise.id);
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
                int id = Convert.ToInt32(reader.Value);

                if (serializer.Context.Context != null &&
                    serializer.Context.Context is ISaveGameConverterProvider)
                {
                    ISaveGameConverterProvider converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
                    Exercise exercise = converterProvider.ExerciseProvider.GetExercise(id);
                    // A missing exercise throws instead of yielding null.
                    if (exercise != null) return exercise;

                    throw new JsonReaderException($"Cannot find {nameof(Exercise)} with id: {id}.");
                }

                // Thrown when the serializer context is not an ISaveGameConverterProvider; tokens
                // other than integer or null throw below.
                throw new JsonReaderException($"Wrong serializer context: {serializer.Context.Context}.");
            }
            else if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            else throw new JsonReaderException($"Unexpected token type: {reader.TokenType}.");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Exercise);
        }
    }
}
