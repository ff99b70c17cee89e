/*
 * Array variant of ConfigPropertyFiller: it rejects any property whose type is not an array, and
 * for one that is, it picks the parser's generic ParseStringToObjects closed over the array's
 * element type.
 */
using System;
using System.Reflection;
using GalraLio.MyGym.Core;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills a property, that is an array
    /// </summary>
    public class ArrayConfigPropertyFiller : ConfigPropertyFiller
    {
        public ArrayConfigPropertyFiller()
        {
        }

        protected override void ThrowIfTypeOfPropertyIsNotCorrect(PropertyInfo propertyInfo)
        {
            if (!propertyInfo.PropertyType.IsArray)
            {
                throw new ArgumentException(string.Format("{0} received some property to be filled, but that property wasn't an array", nameof(ArrayConfigPropertyFiller)));
            }
        }

        protected override MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            Type elementType = propertyInfo.PropertyType.GetElementType();
            var targetMethodInfoArray = Parser.GetType().GetMethod("ParseStringToObjects",
                BindingFlags.Public | BindingFlags.Instance);
            // For an int[] property the element type is int, so this returns
            // ParseStringToObjects<int>, looked up on the runtime type of Parser.
            return targetMethodInfoArray.MakeGenericMethod(elementType);
        }
    }
}
