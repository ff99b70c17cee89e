/*
 * Dictionary variant of ConfigPropertyFiller: a property passes only if its type is built from the
 * generic Dictionary<,> definition, and it is parsed by ParseStringToDictionary closed over the
 * key and value types.
 */
using System;
using System.Reflection;
using GalraLio.MyGym.Core;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills a property, that is a dictionary
    /// </summary>
    public class DictionaryConfigPropertyFiller : ConfigPropertyFiller
    {
        public DictionaryConfigPropertyFiller()
        {
        }

        protected override void ThrowIfTypeOfPropertyIsNotCorrect(PropertyInfo propertyInfo)
        {
            // Comparing generic definitions accepts Dictionary with any key and value types but
            // rejects IDictionary and other types. IsGenericType is tested first because
            // GetGenericTypeDefinition throws on a non-generic type.
            if (!propertyInfo.PropertyType.IsGenericType || propertyInfo.PropertyType.GetGenericTypeDefinition() != typeof(System.Collections.Generic.Dictionary<int, int>).GetGenericTypeDefinition())
            {
                throw new ArgumentException(string.Format("{0} received some property to be filled, but that property wasn't a dictionary", nameof(DictionaryConfigPropertyFiller)));
            }
        }

        protected override MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            Type valueType = propertyInfo.PropertyType.GetGenericArguments()[1];
            Type keyType = propertyInfo.PropertyType.GetGenericArguments()[0];
            var targetMethodInfoDict = Parser.GetType().GetMethod("ParseStringToDictionary",
                BindingFlags.Public | BindingFlags.Instance);
            // Type arguments go key first: Dictionary<string, float> yields
            // ParseStringToDictionary<string, float>.
            return targetMethodInfoDict.MakeGenericMethod(keyType, valueType);
        }
    }
}
