/*
 * Pairs an assembly name and a type name, both kept as strings, with a Type in a single value
 * type.
 */
using System;

namespace GalraLio.MyGym.Data
{
    public struct SerializationTypeMapping
    {
        public string assemblyName;
        public string typeName;
        public Type type;

        /// <summary>
        /// Copies all three arguments as given, with no checks, so any of them may be null.
        /// </summary>
        public SerializationTypeMapping(string assemblyName, string typeName, Type type)
        {
            this.assemblyName = assemblyName;
            this.typeName = typeName;
            this.type = type;
        }
    }
}
