/*
 * Converts SaveModel and its subclasses to and from one JSON object. Its "header" property holds
 * the SerializationHeader, and each other property holds one component under the name SaveInjector
 * maps to that component's type. Reading and writing use the same SaveInjector lookup in opposite
 * directions, so a component type is saved and loaded only if it has a name there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalraLio.MyGym.Logic.Core.Saves.Data;
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Core.Saves.Parsers
{
    /// <summary>
    /// Writes a SaveModel as one JSON object: the SerializationHeader under "header" and every
    /// component under its SaveComponent name (the layout the save converters work on). Keys of
    /// unknown components are skipped on reading.
    /// </summary>
    public class SaveModelConverter : JsonConverter
    {
        public const string HeaderKey = "header";

        public override bool CanConvert(Type objectType)
        {
            return typeof(SaveModel).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Loading the whole object first lets the header be read wherever it appears among the
            // properties.
            var json = JObject.Load(reader);

            var header = json[HeaderKey]?.ToObject<SerializationHeader>(serializer);
            // A missing or null header throws, so a save without one cannot be read.
            if (header == null)
            {
                throw new JsonSerializationException("Save has no header.");
            }

            var components = new List<IComponentSave>();
            foreach (var property in json.Properties())
            {
                // Null component values are skipped like the header and produce no component.
                if (property.Name == HeaderKey || property.Value.Type == JTokenType.Null)
                {
                    continue;
                }

                var componentType = SaveInjector.GetType(property.Name);
                // Unknown names are logged and dropped, and the rest of the save still loads.
                if (componentType == null)
                {
                    Debug.LogWarning($"Unknown save component '{property.Name}' skipped");
                    continue;
                }

                components.Add((IComponentSave)property.Value.ToObject(componentType, serializer));
            }

            // Components keep the order of their properties in the JSON.
            return new SaveModel(header, components);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var model = (SaveModel)value;

            writer.WriteStartObject();
            writer.WritePropertyName(HeaderKey);
            serializer.Serialize(writer, model.Header);

            foreach (var component in model.Components)
            {
                // Null entries write nothing, so they are absent after a reload.
                if (component == null)
                {
                    continue;
                }

                var name = SaveInjector.GetName(component.GetType());
                if (name == null)
                {
                    Debug.LogWarning($"Save component {component.GetType().Name} has no SaveComponent name, not saved");
                    continue;
                }

                writer.WritePropertyName(name);
                serializer.Serialize(writer, component, component.GetType());
            }

            writer.WriteEndObject();
        }
    }
}
