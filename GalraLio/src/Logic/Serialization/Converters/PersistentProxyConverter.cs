using System;
using System.Reflection;
using Newtonsoft.Json;

namespace Logic.Serialization.Converters
{
    /// <summary>
    /// Serializes a type marked with PersistentProxyAttribute as just the value of one named field,
    /// so the wrapper object itself never appears in the JSON. Reading rebuilds the wrapper around
    /// that field.
    /// </summary>
    public class PersistentProxyConverter : JsonConverter
    {
        /// <summary>
        /// Instance fields of any visibility are searched, so the named field may be private.
        /// </summary>
        private const BindingFlags PersistentFieldSearchFlags =
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            Type type = value.GetType();
            // Passing true lets an attribute declared on a base type also apply to derived types.
            var persitentProxyAttribute = Attribute.GetCustomAttribute(type, typeof(PersistentProxyAttribute), true) 
                                          as PersistentProxyAttribute;

            // A null or empty field name is treated like a missing attribute, so it throws rather
            // than writing anything.
            if (persitentProxyAttribute != null && 
                persitentProxyAttribute.persistentFieldName != null && 
                persitentProxyAttribute.persistentFieldName != string.Empty)
            {
                // For a field named "data", the output is whatever the serializer writes for the
                // value of data, with no wrapping property around it.
                FieldInfo persistentField = type.GetField(persitentProxyAttribute.persistentFieldName, PersistentFieldSearchFlags);

                if (persistentField != null)
                {
                    object persistentValue = persistentField.GetValue(value);
                    // A null field is written as an explicit null, whatever NullValueHandling says,
                    // so the property that owns this object still gets a value.
                    serializer.Serialize(writer, persistentValue);
                }
                else throw new InvalidOperationException(
                    string.Format("{0}: Object of type \"{1}\" is missing field named \"{2}\".",
                        this.GetType().Name, type.Name, persitentProxyAttribute.persistentFieldName));
            }
            else throw new InvalidOperationException(string.Format("{0}: Missing [PersistentData] attribute or " +
                                                                   "PersistentDataAttribute.persistentFieldName field is empty string.", this.GetType().Name));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Same lookup as WriteJson, but keyed on the declared objectType because no instance
            // exists yet.
            var persitentProxyAttribute = Attribute.GetCustomAttribute(objectType, typeof(PersistentProxyAttribute), true) 
                                          as PersistentProxyAttribute;

            if (persitentProxyAttribute != null &&
                persitentProxyAttribute.persistentFieldName != null &&
                persitentProxyAttribute.persistentFieldName != string.Empty)
            {
                FieldInfo persistentField = objectType.GetField(persitentProxyAttribute.persistentFieldName, PersistentFieldSearchFlags);

                if (persistentField != null)
                {
                    // Only a JSON object is accepted here. A null, array or primitive token
                    // throws, so the persistent field must serialize as an object.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // The serializer consumes the whole object, leaving the reader at its end
                        // before the wrapper is built.
                        object persistentValue = serializer.Deserialize(reader, persistentField.FieldType);
                        // When the serializer supplies an existing instance, it is filled in
                        // place. Otherwise a new one is created, which needs a public
                        // parameterless constructor.
                        object resultantValue = existingValue == null ? Activator.CreateInstance(objectType) : existingValue;
                        persistentField.SetValue(resultantValue, persistentValue);

                        return resultantValue;
                    }
                    else throw new InvalidOperationException(string.Format(
                        "{0}: Object expected as a value of property named \"{1}\" when reading object of type \"{2}\".",
                        this.GetType().Name, persitentProxyAttribute.persistentFieldName, objectType.Name));
                }
                throw new InvalidOperationException(
                    string.Format("{0}: Object of type \"{1}\" is missing field named \"{2}\".",
                        this.GetType().Name, objectType.Name, persitentProxyAttribute.persistentFieldName));
            }
            throw new InvalidOperationException(string.Format("{0}: Missing [PersistentData] attribute or " +
                                                              "PersistentDataAttribute.persistentFieldName field is empty string.", this.GetType().Name));
        }
        
        /// <summary>
        /// Only the attribute's presence is checked here. A bad field name is reported later by
        /// WriteJson or ReadJson.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute));
        }
    }
}
