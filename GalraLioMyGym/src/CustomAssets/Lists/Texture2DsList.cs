using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Asset with a reorderable array of Texture2Ds, created from the asset menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: Texture2D")]
    public sealed class Texture2DsList : ScriptableObject
    {
        [ReorderableList]
        public Texture2D[] array;
    }
}
