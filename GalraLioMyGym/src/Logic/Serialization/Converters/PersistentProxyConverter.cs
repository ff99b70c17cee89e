/*
 * Gives types marked with PersistentProxyAttribute a JSON form that is just the value of the named
 * instance field. The field is found by reflection, public or not. Writing serializes that field's
 * value in place of the object. Reading deserializes the value and stores it in the existing
 * instance or a new one. A missing attribute, an empty field name or a missing field throws in
 * both directions.
 */
using System;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    public class PersistentProxyConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Type objectType = value.GetType();
            PersistentProxyAttribute persistentField = Attribute.GetCustomAttribute(objectType, typeof(PersistentProxyAttribute), inherit: true) as PersistentProxyAttribute;

            if (persistentField != null && persistentField.persistentFieldName != null && persistentField.persistentFieldName != string.Empty)
            {
                // Private fields declared on a base type are not found by this lookup and lead to
                // the missing-field error.
                var fieldInfo = objectType.GetField(persistentField.persistentFieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
                if ( fieldInfo != null )
                {
                    object fieldValue = fieldInfo.GetValue(value);
                    // A null field value is written as null whatever NullValueHandling says, since
                    // a value must always follow the property name.
                    serializer.Serialize(writer, fieldValue);
                }
                else
                {
                    throw new InvalidOperationException($"{this.GetType().Name}: Object of type \"{objectType.Name}\" is missing field named \"{persistentField.persistentFieldName}\".");
                }
            }
            else
            {
                throw new InvalidOperationException($"{this.GetType().Name}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.");
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            PersistentProxyAttribute persistentField = Attribute.GetCustomAttribute(objectType, typeof(PersistentProxyAttribute), inherit: true) as PersistentProxyAttribute;

            if (persistentField != null && persistentField.persistentFieldName != null && persistentField.persistentFieldName != string.Empty)
            {
                var fieldInfo = objectType.GetField(persistentField.persistentFieldName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy);
                if ( fieldInfo != null )
                {
                    // The field value must appear as a JSON object; any other token throws.
                    if(reader.TokenType == JsonToken.StartObject)
                    {
                        var fieldValue = serializer.Deserialize(reader, fieldInfo.FieldType);
                        // A new instance needs a parameterless constructor; for a struct, the
                        // field is set on the boxed copy, which is then returned.
                        var instance = existingValue ?? Activator.CreateInstance(objectType);
                        fieldInfo.SetValue(instance, fieldValue);
                        return instance;
                    }
                    else
                    {
                        throw new InvalidOperationException($"{this.GetType().Name}: Object expected as a value of property named \"{persistentField.persistentFieldName}\" when reading object of type \"{objectType.Name}\".");
                    }

                }
                else
                {
                    throw new InvalidOperationException($"{this.GetType().Name}: Object of type \"{objectType.Name}\" is missing field named \"{persistentField.persistentFieldName}\".");
                }
            }
            else
            {
                throw new InvalidOperationException($"{this.GetType().Name}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.");
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // This overload checks inherited attributes too, so types derived from a marked type
            // are also claimed.
            return Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute));
        }
    }
}
