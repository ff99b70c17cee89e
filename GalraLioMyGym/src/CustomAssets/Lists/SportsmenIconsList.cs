/*
 * Holds a sprite and a name per sportsman type, with inspector labels taken from SportsmanType.
 */
using System;
using UnityEngine;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/Sportsmen Icons List")]
    public sealed class SportsmenIconsList : ScriptableObject
    {
        [ReorderableList(
            LabelsEnumType = typeof(SportsmanType) )]
        public SportsmenItemDesc[] items;

        [Serializable]
        public struct SportsmenItemDesc
        {
            public Sprite sprite;
            public string name;
        }

        public Sprite GetSportsmanIcon(SportsmanType type)
        {
            // Indexes by the enum's integer value, so item order must match SportsmanType; a value
            // past the array end throws IndexOutOfRangeException.
            return items[(int)type].sprite;
        }
    }
}
