/*
 * Catch-all ConfigPropertyFiller: it accepts a property of any type and hands it to the parser's
 * generic ParseJson closed over the property's full type.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using GalraLio.MyGym.Core;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills a property from JSON
    /// Any property type can be filled, no limitations
    /// </summary>
    public class JsonConfigPropertyFiller : ConfigPropertyFiller
    {
        public JsonConfigPropertyFiller()
        {
        }

        protected override void ThrowIfTypeOfPropertyIsNotCorrect(PropertyInfo propertyInfo)
        {
        }

        protected override MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo)
        {
            Type parameterType = propertyInfo.PropertyType;

            var targetMethodInfo = Parser.GetType().GetMethod("ParseJson", BindingFlags.Public | BindingFlags.Instance);
            // A List<Foo> property yields ParseJson<List<Foo>>, one parser for the whole value
            // rather than one per element as the array filler uses.
            return targetMethodInfo.MakeGenericMethod(parameterType);
        }
    }
}
