using System;
using System.Linq;
using GalraLio.MyGym.View.UI;
using Newtonsoft.Json;

namespace GalraLio.Utils
{
    /// <summary>
    /// Reads a window type written as the name (or full name) of its WindowType class, in any
    /// letter case (FeatureConfigConverter lowercases the whole feature before reading it), and
    /// writes it back as its full name. A name that matches no window type, or any other value, reads as
    /// null instead of failing the whole config.
    /// </summary>
    public class WindowTypeErrorConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => typeof(WindowType).IsAssignableFrom(objectType);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.String)
            {
                reader.Skip();
                return null;
            }

            var name = (string)reader.Value;
            try
            {
                var type = AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(assembly => assembly.GetTypes())
                    .FirstOrDefault(t => !t.IsAbstract && typeof(WindowType).IsAssignableFrom(t)
                                         && (string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase)
                                             || string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)));
                return type == null ? null : Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(value.GetType().FullName);
        }
    }
}
