/*
 * SerializationBinder that first resolves a saved assembly and type name through a fixed table
 * built from the read mappings. Any name not in that table, and every outgoing type, is handed to
 * the wrapped parent binder. Reading can therefore redirect a stored name to a different type,
 * while writing keeps the parent's names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Serialization
{
    public class SaveGameSerializationBinder : SerializationBinder
    {
        private SerializationBinder         parentBinder;
        private Dictionary<TypeNameKey, System.Type> typeNameToTypeMap;

        public SaveGameSerializationBinder(SerializationBinder parentBinder,
            SerializationTypeMapping[] readTypeMapping)
        {
            this.parentBinder      = parentBinder;
            typeNameToTypeMap      = new Dictionary<TypeNameKey, System.Type>(readTypeMapping.Length);

            foreach(var tm in readTypeMapping)
            {
                // Dictionary.Add throws on a duplicate assembly and type name pair, so each
                // mapping must be unique.
                typeNameToTypeMap.Add(new TypeNameKey(tm.assemblyName, tm.typeName), tm.type);
            }
        }

        public override System.Type BindToType(string assemblyName, string typeName)
        {
            System.Type result;
            if (typeNameToTypeMap.TryGetValue(new TypeNameKey(assemblyName, typeName), out result))
            {
                return result;
            }

            return parentBinder.BindToType(assemblyName, typeName);
        }

        /// <summary>
        /// Writing is never remapped, and names always come from the parent binder.
        /// </summary>
        public override void BindToName(System.Type serializedType, out string assemblyName, out string typeName)
        {
            parentBinder.BindToName(serializedType, out assemblyName, out typeName);
        }

        internal struct TypeNameKey
        {
            internal readonly string   AssemblyName;
            internal readonly string   TypeName;

            public TypeNameKey(string assemblyName, string typeName)
            {
                AssemblyName = assemblyName;
                TypeName     = typeName;
            }
            
            /// <summary>
            /// Null parts hash to 0, so keys with a null assembly or type name still work as
            /// dictionary keys.
            /// </summary>
            public override int GetHashCode()
            {
                return (AssemblyName != null ? AssemblyName.GetHashCode() : 0) ^
                       (TypeName != null ? TypeName.GetHashCode() : 0);
            }

            public override bool Equals(object obj)
            {
                if(!(obj is TypeNameKey))
                {
                    return false;
                }

                return Equals((TypeNameKey)obj);
            }

            public bool Equals(TypeNameKey other)
            {
                // Compares both strings by value with ==, which is ordinal and case-sensitive; two
                // nulls are equal.
                return AssemblyName == other.AssemblyName && TypeName == other.TypeName;
            }
        }
    }
}
