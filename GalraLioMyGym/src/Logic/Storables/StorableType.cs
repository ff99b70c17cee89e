/*
 * Base type for storable kinds, each identified only by its Id string, plus a sentinel kind for
 * unknown ids and a TypeConverter that maps between strings and kinds. Converting from a string
 * resolves through the shared factory, so equal ids yield the same registered instance, while
 * converting to a string simply returns the Id.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Newtonsoft.Json;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Serialization.Converters;
namespace GalraLio.MyGym.Logic.Storables {
    [JsonConverter(typeof(StorableJsonConverter))]
    [TypeConverter(typeof(StorableTypeConverter))]
    public abstract class StorableType {
        public abstract string Id { get; }

        /// <summary>
        /// UnknownStorable overrides this to true, which makes its IsActive false; the concrete
        /// kinds shown keep the default of false.
        /// </summary>
        public virtual bool IsUnknown { get { return false; } }

        public bool IsActive { get { return !IsUnknown; } }
    }

    public class UnknownStorable : StorableType {
        /// <summary>
        /// The given id is kept as-is, so Storable.Unknown reports "None" as its Id.
        /// </summary>
        public UnknownStorable (string id) { Id = id; }

        public override string Id { get; }

        public override bool IsUnknown { get { return true; } }
    }

    public class StorableTypeConverter : TypeConverter {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
            // An id the factory does not know yields Storable.Unknown rather than null, because
            // Get falls back to it.
            return ((string)value).AsStorableType();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
            return ((StorableType)value).Id;
        }
    }
}
