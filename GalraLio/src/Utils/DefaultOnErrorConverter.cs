/*
 * Base JSON converter that passes writing and reading to a converter that the subclass supplies,
 * but turns any exception thrown while reading into the fixed ErrorValue. It applies only to the
 * exact type T.
 */
using Newtonsoft.Json;

namespace GalraLio.Utils
{
    public abstract class DefaultOnErrorConverter<T> : JsonConverter
    {
        protected abstract T ErrorValue { get; }
        
        protected abstract JsonConverter DefaultConverter { get; }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            DefaultConverter.WriteJson(writer, value, serializer);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                return DefaultConverter.ReadJson(reader, objectType, existingValue, serializer);
            }
            catch (System.Exception)
            {
                return ErrorValue;
            }
        }

        public override bool CanConvert(System.Type objectType)
        {
            // Exact type match, so subclasses and Nullable<T> are not handled by this converter.
            return objectType == typeof(T);
        }
    }
}
