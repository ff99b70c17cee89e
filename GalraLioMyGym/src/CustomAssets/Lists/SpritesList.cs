/*
 * Holds a reorderable array of sprites in an asset created from the Kingdom/Lists menu.
 */
using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: Sprite")]
    public sealed class SpritesList : ScriptableObject
    {
        [ReorderableList]
        public Sprite[] array;
    }
}
