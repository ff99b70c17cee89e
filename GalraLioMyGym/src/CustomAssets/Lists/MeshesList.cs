/*
 * Holds a reorderable array of meshes in an asset created from the Kingdom/Lists menu.
 */
using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: Mesh")]
    public sealed class MeshesList : ScriptableObject
    {
        [ReorderableList]
        public Mesh[] array;
    }
}
