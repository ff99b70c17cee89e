/*
 * A post-processor whose Process does nothing; ConfigPropertyAttribute uses its type as the
 * default.
 */
using System.Reflection;
using UnityEngine;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
    public class EmptyPostProcessor : IConfigPostProcessor
    {
        public override bool Equals(object obj)
        {
            // Equality holds for any instance of this type or a subclass.
            return obj is EmptyPostProcessor;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return base.ToString();
        }

        public void Process(object container, PropertyInfo pi)
        {
        }
    }
}
