/*
 * Holds a reorderable array of LazyLoadTexture2D entries in an asset created from the
 * Kingdom/Lists menu.
 */
using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: LazyLoadTexture2D")]
    public sealed class LazyLoadTexture2DList : ScriptableObject
    {
        [ReorderableList]
        public Core.Assets.LazyLoadTexture2D[] array;
    }
}
