/*
 * Stores an Exercise in JSON as its integer id. On reading it resolves the id through the
 * ExerciseProvider of the ISaveGameConverterProvider found in the serializer's Context.Context,
 * returning the provider's instance.
 */
namespace GalraLio.MyGym.Logic.Serialization.Converters
{
	using System;
	using Newtonsoft.Json;
	using GalraLio.MyGym.Data;

	public class ExerciseJsonConverter : JsonConverter
	{
		public ExerciseJsonConverter() {
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var exerciseInfo = value as Exercise;
			if (exerciseInfo == null) {
				writer.WriteNull();
			}
			else {
				writer.WriteValue(exerciseInfo.id);
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Integer) {
				// Json.NET reports integers as Int64, and Convert.ToInt32 throws OverflowException
				// for an id outside the int range.
				int exerciseId = Convert.ToInt32(reader.Value);
				if (serializer.Context.Context != null && serializer.Context.Context is ISaveGameConverterProvider) {
					var converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
					var exercise = converterProvider.ExerciseProvider.GetExercise(exerciseId);
					// An unknown id throws JsonReaderException rather than loading as null.
					if (exercise != null) {
						return exercise;
					} else {
						throw new JsonReaderException(string.Format("Cannot find Exercise with id: {0}.", exerciseId));
					}
				}
				else {
					throw new JsonReaderException(string.Format("Wrong serializer context: {0}.", serializer.Context.Context));
				}
			}
			else if (reader.TokenType == JsonToken.Null) {
				return null;
			}
			else {
				throw new JsonReaderException(string.Format("Unexpected token type: {0}.", reader.TokenType));
			}
		}

		/// <summary>
		/// Only the exact Exercise type is accepted, not subclasses.
		/// </summary>
		public override bool CanConvert(Type objectType) {
			return objectType == typeof(Exercise);
		}
	}
}
