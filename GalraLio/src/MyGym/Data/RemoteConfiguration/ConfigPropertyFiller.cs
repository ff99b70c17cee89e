using System;
using System.Reflection;
using GalraLio.MyGym.DataProcessing.CSV;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    /// <summary>
    /// Fills one configurable property from its config text: the subclass checks that the
    /// property has the type it handles and picks the parser method that turns the text into a
    /// value of that type.
    /// </summary>
    public abstract class ConfigPropertyFiller
    {
        public IConfigParser Parser { get; set; } = new Parser();

        protected abstract void ThrowIfTypeOfPropertyIsNotCorrect(PropertyInfo propertyInfo);

        protected abstract MethodInfo GetParserMethodForTypeOf(PropertyInfo propertyInfo);

        /// <summary>Parses the text and sets the property of the container to the result.</summary>
        public void Fill(object container, PropertyInfo propertyInfo, string configText)
        {
            ThrowIfTypeOfPropertyIsNotCorrect(propertyInfo);
            var parserMethod = GetParserMethodForTypeOf(propertyInfo);
            object value;
            try
            {
                value = parserMethod.Invoke(Parser, new object[] { configText });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                throw e.InnerException;
            }
            propertyInfo.SetValue(container, value);
        }
    }
}
