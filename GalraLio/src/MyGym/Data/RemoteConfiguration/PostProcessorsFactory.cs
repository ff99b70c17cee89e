/*
 * Creates a post-processor instance from a given type through that type's public parameterless
 * constructor.
 */
using System;
using System.Reflection;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    public class PostProcessorsFactory
    {
        public virtual IConfigPostProcessor Create(Type postProcessorType)
        {
            // A type outside IConfigPostProcessor, or a null type, is rejected here with
            // ArgumentException before any constructor lookup.
            if (!typeof(IConfigPostProcessor).IsAssignableFrom(postProcessorType))
            {
                throw new ArgumentException("Argument should be a subtype of IConfigPostProcessor", nameof(postProcessorType));
            }
            var ctor = postProcessorType.GetConstructor(BindingFlags.Public | BindingFlags.Instance, null,
                new Type[0], null);
            return (IConfigPostProcessor)ctor.Invoke(new object[0]);
        }
    }
}
