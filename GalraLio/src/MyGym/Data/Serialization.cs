/*
 * Sets the current save format version (17) and the lowest one still accepted (1). Also holds a
 * table that pairs an assembly name and a type-name string with a concrete Person data Type, so
 * stored names can be matched to the types.
 */
using System;

using UnityEngine;

using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Data
{
    public static class Serialization
    {
        public static readonly int currentSerializationVersion = 17;
        public static readonly int minSupportedSerializationVersion = 1;

        /// <summary>
        /// Each typeName uses the short "Data.Person.*" form under Assembly-CSharp. The mapped
        /// types sit in GalraLio.MyGym.Data.Person, so these strings are not the types' current
        /// full names.
        /// </summary>
        public static readonly SerializationTypeMapping[] saveGameTypeMapping = new SerializationTypeMapping[]
        {
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonData", typeof(PersonData)),
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonJuicerData", typeof(PersonJuicerData)),
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonSportsmanData", typeof(PersonSportsmanData)),
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonTrainerClientData", typeof(PersonTrainerClientData)),
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonTrainerData", typeof(PersonTrainerData)),
            new SerializationTypeMapping("Assembly-CSharp", "Data.Person.PersonVisitorData", typeof(PersonVisitorData))
        };
    }

    /// <summary>
    /// A mutable value type with public fields; the constructor only assigns all three of them.
    /// </summary>
    public struct SerializationTypeMapping
    {
        public string assemblyName;
        public string typeName;
        public System.Type type;

        public SerializationTypeMapping(string assemblyName, string typeName, System.Type type)
        {
            this.assemblyName = assemblyName;
            this.typeName = typeName;
            this.type = type;
        }
    }

}
