/*
 * Holds an inspector-ordered array of GameObjects for other components to reference.
 */
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.View.PrefabResources
{
    [AddComponentMenu("Kingdom/View/Prefab Resources/GameObject Array")]
    [DisallowMultipleComponent]
    public class GameObjectsArray : MonoBehaviour
    {
        [ReorderableList]
        public GameObject[] array;
    }
}
