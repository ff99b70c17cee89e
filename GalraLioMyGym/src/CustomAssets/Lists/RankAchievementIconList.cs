/*
 * Holds one sprite per item in an asset created from the Kingdom/Lists menu; the inspector labels
 * the reorderable elements with RankAchievementType names.
 */
using System;
using GalraLio.MyGym.Data.RankAchievement;
using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/'RankAchievementIcon's List")]
    public sealed class RankAchievementIconList : ScriptableObject
    {
        [ReorderableList(
            LabelsEnumType = typeof (RankAchievementType) )]
        public RankAchievementItemDesc[] items;

        [Serializable]
        public struct RankAchievementItemDesc
        {
            public Sprite sprite;
        }
    }
}
