/*
 * Json.NET reference resolver that keeps a one-to-one map between string ids and objects and
 * ignores the context argument. Writing assigns consecutive numeric ids to objects on first
 * request. Reading resolves ids that were added to the same map.
 */
using System.Globalization;
using Newtonsoft.Json.Serialization;
using GalraLio.MyGym.Core.Collections;

namespace GalraLio.MyGym.Logic.Serialization
{
    public class SimpleReferenceResolver : IReferenceResolver
    {

        /// <summary>
        /// Only grows; the first new object gets "1".
        /// </summary>
        private int _referenceCount;

        private BiDictionaryOneToOne<string, object> mappings;

        public SimpleReferenceResolver()
        {
            mappings = new BiDictionaryOneToOne<string, object>();
        }

        public object ResolveReference(object context, string reference)
        {
            // An unknown reference leaves the out value at its default, so null is returned.
            mappings.TryGetByFirst(reference, out object value);
            return value;
        }

        public string GetReference(object context, object value)
        {
            // Example: the first new object gets "1", the second "2", and asking again for the
            // first returns "1".
            if (!mappings.TryGetBySecond(value, out string reference))
            {
                _referenceCount++;
                reference = _referenceCount.ToString(CultureInfo.InvariantCulture);
                mappings.Add(reference, value);
            }
            return reference;

        }

        public void AddReference(object context, string reference, object value)
        {
            mappings.Add(reference, value);
        }

        public bool IsReferenced(object context, object value)
        {
            return mappings.TryGetBySecond(value, out _);
        }
    }
}
