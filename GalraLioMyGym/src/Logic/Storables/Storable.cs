/*
 * Static entry points that turn string ids and types into shared StorableType instances through
 * one settable StorablesFactory, and build localization keys from a type's Id. The factory must be
 * assigned before AsStorableType, OfType or GetIcon run, because each calls it directly and a null
 * factory throws.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Storables
{
    public static class Storable {
        /// <summary>
        /// A single sentinel instance with Id "None", returned by factory lookups that miss; its
        /// IsUnknown is true.
        /// </summary>
        public static StorableType Unknown { get; } = new UnknownStorable("None");

        public static StorablesFactory StorablesFactory { get; set; }
        
        public static StorableType AsStorableType(this string id) {
            return StorablesFactory.Get(id);
        }

        public static StorableType OfType<T>() where T : StorableType, new() {
            return StorablesFactory.Get<T>();
        }

        public static Sprite GetIcon(this StorableType storableType) {
            return StorablesFactory.GetIcon(storableType.Id);
        }

        public static string Name(this StorableType storableType) {
            return Loc.Get($"resource_{storableType.Id}_name");
        }

        public static string Description(this StorableType storableType) {
            return Loc.Get($"resource_{storableType.Id}_description");
        }
    }
}
