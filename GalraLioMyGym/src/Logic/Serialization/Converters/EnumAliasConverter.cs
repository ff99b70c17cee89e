/*
 * Reads enums whose members carry a non-empty alias attribute from JSON by that alias. Writing,
 * and any read that matches no alias, go to the default enum converter taken from the serializer
 * context. That context must be an ISaveGameConverterProvider, or either direction throws.
 * CanConvert claims an enum only when at least one member has an alias, so other enums bypass this
 * converter.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class EnumAliasConverter : JsonConverter
    {
        /// <summary>
        /// Aliases are never written; the output is whatever the default enum converter writes for
        /// the value.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (serializer.Context.Context != null &&
                serializer.Context.Context is ISaveGameConverterProvider)
            {
                if (value.GetType().IsEnum)
                {
                    ISaveGameConverterProvider converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
                    converterProvider.DefaultEnumConverter.WriteJson(writer, value, serializer);
                }
                else
                {
                    throw new JsonWriterException($"Passed value is not an enum type: {value.GetType().FullName}");
                }
            }
            else
            {
                throw new JsonWriterException("JsonSerializer context object is not an ISaveGameConverterProvider.");
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (serializer.Context.Context != null &&
                serializer.Context.Context is ISaveGameConverterProvider)
            {
                // Only string tokens are accepted, whether they hold an alias or text for the
                // default converter.
                if (reader.TokenType != JsonToken.String)
                    throw new JsonReaderException($"Unexpected JSON token type: {reader.TokenType}.");

                if (!objectType.IsEnum)
                    throw new JsonReaderException($"Object type '{objectType.FullName}' is not an enum type!");

                var fields = objectType.GetFields();

                foreach (var fieldInfo in fields)
                {
                    var attributes = (EnumAliasAttribute)Attribute.GetCustomAttribute(fieldInfo,
                        typeof(EnumAliasAttribute), inherit: true);
                        
                    // The first member whose alias equals the string wins; the comparison is exact
                    // and case-sensitive. Example: a member Foo with alias "bar" reads from "bar"
                    // as Foo.
                    if (attributes != null && attributes.Alias != null && attributes.Alias != string.Empty)
                    {
                        if ((reader.Value as string) == attributes.Alias)
                        {
                            object result = Enum.Parse(objectType, fieldInfo.Name);
                            return result;
                        }
                    }
                }

                // No alias matched, so plain member names and other forms are still read by the
                // default converter.
                ISaveGameConverterProvider converterProvider = serializer.Context.Context as ISaveGameConverterProvider;
                return converterProvider.DefaultEnumConverter.ReadJson(reader, objectType, existingValue, serializer);
            }
            else
            {
                throw new JsonReaderException("JsonSerializer context object is not an ISaveGameConverterProvider.");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            if (objectType.IsEnum)
            {
                var fields = objectType.GetFields();
                foreach (var fieldInfo in fields)
                {
                    var attributes = (EnumAliasAttribute)Attribute.GetCustomAttribute(fieldInfo,
                        typeof(EnumAliasAttribute), inherit: true);
                    if ( attributes != null && attributes.Alias != null && attributes.Alias != string.Empty )
                    {
                        return true;
                    }
                }
            }
            return false;
        }


    }
}
