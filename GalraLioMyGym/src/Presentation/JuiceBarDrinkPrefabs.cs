/*
 * Asset of drink entries, each pairing a string id with a prefab. It is created from the Unity
 * asset menu and edited in the inspector, and holds no lookup code.
 */
using System;
using GalraLio.MyGym.Data.JuiceBar;
using GalraLio.MyGym.Logic.JuiceBar;
using UnityEngine;

namespace GalraLio.MyGym.Presentation
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: JuiceDrinkPrefab")]
    public class JuiceBarDrinkPrefabs : ScriptableObject
    {
        [InspectorHelpers.ReorderableList]
        public JuiceDrinkPrefab[] array;
        [Serializable]
        public struct JuiceDrinkPrefab
        {
            public string storable_id;
            public GameObject prefab;
        }
    }
}
