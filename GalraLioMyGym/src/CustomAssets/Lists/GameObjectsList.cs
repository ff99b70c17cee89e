using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Asset with a reorderable array of GameObjects, created from the asset menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: GameObject")]
    public sealed class GameObjectsList : ScriptableObject
    {
        [ReorderableList]
        public GameObject[] array;
    }
}
