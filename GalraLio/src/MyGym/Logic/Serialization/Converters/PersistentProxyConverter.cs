/*
 * Serializes an object marked with PersistentProxyAttribute as just the value of the field the
 * attribute names. On reading it deserializes that field's value and stores it into an existing or
 * newly created instance. The field is found by name through reflection, at any visibility,
 * instance or static. SaveGameContractResolver attaches this converter to marked types, and
 * CanConvert also accepts those types when the converter is registered directly.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
	public class PersistentProxyConverter : JsonConverter
	{
		public PersistentProxyConverter ()
		{
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			Type type = value.GetType();
			var persistentProxyAttrib = Attribute.GetCustomAttribute(type, typeof(PersistentProxyAttribute), inherit: true) as PersistentProxyAttribute;
			if (persistentProxyAttrib != null && persistentProxyAttrib.persistentFieldName != null && persistentProxyAttrib.persistentFieldName != string.Empty) {
				// GetField looks on the runtime type, so a private field declared only on a base
				// class is not found; a missing or misspelled name throws
				// InvalidOperationException.
				var persistentField = type.GetField(persistentProxyAttrib.persistentFieldName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
				if (persistentField != null) {
					var persistentFieldValue = persistentField.GetValue(value);
					// A null field value is written as a JSON null, whatever NullValueHandling says,
					// because the property name may already have been written.
					serializer.Serialize(writer, persistentFieldValue);
				}
				else {
					throw new InvalidOperationException($"{GetType().Name}: Object of type \"{type.Name}\" is missing field named \"{persistentProxyAttrib.persistentFieldName}\".");
				}
			}
			else {
				throw new InvalidOperationException($"{GetType().Name}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.");
			}
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			var persistentProxyAttrib = Attribute.GetCustomAttribute(objectType, typeof(PersistentProxyAttribute), inherit: true) as PersistentProxyAttribute;
			if (persistentProxyAttrib != null && persistentProxyAttrib.persistentFieldName != null && persistentProxyAttrib.persistentFieldName != string.Empty) {
				var persistentField = objectType.GetField(persistentProxyAttrib.persistentFieldName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
				if (persistentField != null) {

					// Only a JSON object is accepted, so the proxied field must hold a type that
					// writes as an object; a JSON null or a primitive throws here.
					if (reader.TokenType == JsonToken.StartObject) {
						object persistentObject = serializer.Deserialize(reader, persistentField.FieldType);
						// Reuses existingValue when Json.NET populates an existing instance;
						// otherwise the type needs a constructor that Activator.CreateInstance can
						// call with no arguments.
						object deserializedObject = existingValue == null ? Activator.CreateInstance(type: objectType) : existingValue;
						persistentField.SetValue(deserializedObject, persistentObject);
						return deserializedObject;
					}
					else {
						throw new InvalidOperationException($"{GetType().Name}: Object expected as a value of property named \"{persistentProxyAttrib.persistentFieldName}\" when reading object of type \"{objectType.Name}\".");
					}

				} else {
					throw new InvalidOperationException($"{GetType().Name}: Object of type \"{objectType.Name}\" is missing field named \"{persistentProxyAttrib.persistentFieldName}\".");
				}
			} else {
				throw new InvalidOperationException($"{GetType().Name}: Missing [PersistentData] attribute or PersistentDataAttribute.persistentFieldName field is empty string.");
			}
		}

		public override bool CanConvert(Type objectType) {
			// IsDefined also checks inherited attributes, matching the inherit: true lookups in
			// WriteJson and ReadJson.
			return Attribute.IsDefined(objectType, typeof(PersistentProxyAttribute));
		}
	}
}
