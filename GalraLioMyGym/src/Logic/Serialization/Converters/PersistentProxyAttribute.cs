/*
 * Marks a class or struct whose JSON form is the value of one named instance field, written and
 * read by PersistentProxyConverter.
 */
using System;

namespace GalraLio.MyGym.Logic.Serialization.Converters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct,
    AllowMultiple = false,
    Inherited = true)]
    public class PersistentProxyAttribute : Attribute
    {
        public string persistentFieldName { get; set; }

        public PersistentProxyAttribute(string persistentFieldName)
        {
            this.persistentFieldName = persistentFieldName;
        }
    }
}
