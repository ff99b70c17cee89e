/*
 * A single component holding an inspector-editable, reorderable list of GameObjects.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.PrefabResources
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Prefab Resources/GameObject Array")]
    public class GameObjectsArray : MonoBehaviour
    {
        [InspectorHelpers.ReorderableList]
        public GameObject[] array;
    }
}
