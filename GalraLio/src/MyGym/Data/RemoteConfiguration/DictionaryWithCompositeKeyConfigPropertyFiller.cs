/*
 * Variant of ConfigPropertyFiller for Dictionary properties with a custom key type. It accepts
 * only a generic Dictionary whose key is a class or a struct that is neither primitive nor an
 * enum, and parses it with ParseStringToDictionaryWithCompositeKey closed over the key and value
 * types.
 */
using System;
using System.Reflection;
using GalraLio.MyGym.Core;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills a property, that is a dictionary with composite key(custom type)
    /// </summary>
    public class DictionaryWithCompositeKeyConfigPropertyFiller : ConfigPropertyFiller
    {
        public DictionaryWithCompositeKeyConfigPropertyFiller()
        {
        }

        protected override void ThrowIfTypeOfPropertyIsNotCorrect(PropertyInfo propertyInfo)
        {
            // This is checked on its own so that GetGenericTypeDefinition below never runs on a
            // non-generic type, where it would throw.
            if (!propertyInfo.PropertyType.IsGenericType)
            {
                Throw();
            }

            if (propertyInfo.PropertyType.GetGenericTypeDefinition() != typeof(System.Collections.Generic.Dictionary<int, int>).GetGenericTypeDefinition())
            {
                Throw();
            }
            Type keyType = propertyInfo.PropertyType.GenericTypeArguments[0];

            // Any reference-type key passes. A value-type key passes only as a user-defined
            // struct, so Dictionary<int, X> or an enum key is rejected.
            if (!keyType.IsClass)
            {
                if (!keyType.IsValueType || keyType.IsPrimitive || keyType.IsEnum)
                {
                    Throw();
                }
            }
        }

        private static void Throw() => throw new ArgumentException(string.Format(
            "{0} received some property to be filled, but that property wasn't a dictionary", nameof(DictionaryWithCompositeKeyConfigPropertyFiller)));

        protected override MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            Type valueType = propertyInfo.PropertyType.GetGenericArguments()[1];
            Type keyType = propertyInfo.PropertyType.GetGenericArguments()[0];
            var targetMethodInfoDict = Parser.GetType().GetMethod("ParseStringToDictionaryWithCompositeKey",
                BindingFlags.Public | BindingFlags.Instance);
            return targetMethodInfoDict.MakeGenericMethod(keyType, valueType);
        }
    }
}
