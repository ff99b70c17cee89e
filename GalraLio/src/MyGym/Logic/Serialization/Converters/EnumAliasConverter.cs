/*
 * Maps enum members to alternate JSON strings when reading. A string that matches an
 * EnumAliasAttribute alias on a member becomes that member, and any other string goes to the
 * default enum converter. Both reading and writing need the serializer's Context.Context to be an
 * ISaveGameConverterProvider, which supplies that default converter. Writing goes straight to that
 * converter, so aliases only change how values are read. CanConvert limits the converter to enums
 * that declare at least one non-empty alias.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
	public class EnumAliasConverter : JsonConverter
	{
		public EnumAliasConverter ()
		{
		}

		/// <summary>
		/// Throws JsonWriterException when the context is not a provider or when the value is not
		/// an enum.
		/// </summary>
		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			if (serializer.Context.Context != null && serializer.Context.Context is ISaveGameConverterProvider) {
				if (value.GetType ().IsEnum) {
					var converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
					converterProvider.DefaultEnumConverter.WriteJson (writer, value, serializer);
				}
				else {
					throw new JsonWriterException (string.Format ("Passed value is not an enum type: {0}", value.GetType ().FullName));
				}
			}
			else {
				throw new JsonWriterException ("JsonSerializer context object is not an ISaveGameConverterProvider.");
			}
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (serializer.Context.Context != null && serializer.Context.Context is ISaveGameConverterProvider) {
				// A numeric token throws here before any alias matching or default parsing is
				// tried.
				if (reader.TokenType != JsonToken.String) {
					throw new JsonReaderException (string.Format ("Unexpected JSON token type: {0}.", reader.TokenType));
				}

				if (!objectType.IsEnum) {
					throw new JsonReaderException (string.Format ("Object type '{0}' is not an enum type!", objectType.FullName));
				}

				//Try to find a field in the Enum that is marked with the EnumAliasAttribute
				//that has the specified alias. If there's a match return it's Enum value.
				var enumFields = objectType.GetFields(); //Custom enum values are redefined as fields on the enumeration type.
				// Matching uses string ==, so it is ordinal and case-sensitive, and the first
				// field in GetFields order whose alias matches wins. For example, a member Running
				// marked with alias "run" turns the JSON string "run" into Running, while "Run"
				// falls through to the default converter.
				foreach(var enumField in enumFields) {
					var attrib = Attribute.GetCustomAttribute(enumField, typeof(EnumAliasAttribute), inherit: true);
					var aliasAttrib = attrib as EnumAliasAttribute;
					if (aliasAttrib != null && aliasAttrib.Alias != null && aliasAttrib.Alias != string.Empty) {    
						if ((string)reader.Value == aliasAttrib.Alias) {
							// Parses by the field's own name, which maps back to that member's
							// value.
							object result = Enum.Parse(objectType, enumField.Name, ignoreCase: false);
							return result;
						}
					}
				}

				//If reader.Value is not an EnumAlias, then try parsing it normally.
				var converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
				return converterProvider.DefaultEnumConverter.ReadJson (reader, objectType, existingValue, serializer);
			}
			else {
				throw new JsonReaderException ("JsonSerializer context object is not an ISaveGameConverterProvider.");
			}
		}

		/// <summary>
		/// Returns true for an enum only when some member carries a non-empty alias; enums without
		/// aliases are left to other converters.
		/// </summary>
		public override bool CanConvert (Type objectType)
		{
			if (objectType.IsEnum) {
				//Check if enum has EnumAlias fields defined..
				var enumFields = objectType.GetFields();
				foreach(var enumField in enumFields) {
					var attrib = Attribute.GetCustomAttribute(enumField, typeof(EnumAliasAttribute), inherit: true);
					var aliasAttrib = attrib as EnumAliasAttribute;
					if (aliasAttrib != null && aliasAttrib.Alias != null && aliasAttrib.Alias != string.Empty) {    
						return true;
					}
				}
			}

			return false;
		}
	}
}
