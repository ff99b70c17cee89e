/*
 * Stores an EstateType in JSON as its integer id. On reading it looks the id up through the
 * EstateTypeProvider of the ISaveGameConverterProvider held in the serializer's Context.Context,
 * so loaded objects are the instances that provider returns.
 */
namespace GalraLio.MyGym.Logic.Serialization.Converters
{
	using System;
	using Newtonsoft.Json;
	using GalraLio.MyGym.Data.Estate;

	public class EstateTypeJsonConverter : JsonConverter
	{
		public EstateTypeJsonConverter() {
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			var equipmentInfo = value as EstateType;
			if (equipmentInfo == null) {
				writer.WriteNull();
			}
			else {
				writer.WriteValue(equipmentInfo.id);
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			if (reader.TokenType == JsonToken.Integer) {
				// Json.NET reports integers as Int64, and Convert.ToInt32 throws OverflowException
				// for an id outside the int range.
				int estateTypeId = Convert.ToInt32(reader.Value);
				if (serializer.Context.Context != null && serializer.Context.Context is ISaveGameConverterProvider) {
					var converterProvider = (ISaveGameConverterProvider)serializer.Context.Context;
					var estateType = converterProvider.EstateTypeProvider.GetEstateType(estateTypeId);
					// An id with no estate type is treated as an error rather than null, so such a
					// save fails to load instead of leaving the reference empty.
					if (estateType != null) {
						return estateType;
					} else {
						throw new JsonReaderException(string.Format("Cannot find Estate Type with id: {0}.", estateTypeId));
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

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(EstateType);
		}
	}
}
