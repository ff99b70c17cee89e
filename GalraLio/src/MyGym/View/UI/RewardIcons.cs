/*
 * Inspector-edited table that maps reward types to a sprite and a material; IconByType and
 * MaterialByType each return a field of the first entry with the given type.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Rewards;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/Rewards", fileName = "RewardIcons")]
    public class RewardIcons : ScriptableObject
    {
        [InspectorHelpers.ReorderableList]
        public List<TypedIcon> Icons;

        public Sprite IconByType(RewardType type)
        {
            // First throws InvalidOperationException for a type missing from the list; with
            // duplicate types, the earliest entry supplies both icon and material.
            return Icons.First(icon => icon.Type == type).Icon;
        }
        
        public Material MaterialByType(RewardType type)
        {
            return Icons.First(icon => icon.Type == type).Material;
        }
        
        [System.Serializable]
        public class TypedIcon
        {
            public RewardType Type;
            public Sprite Icon;
            /// <summary>
            /// Looked up by type through MaterialByType, alongside the sprite in the same entry.
            /// </summary>
            public Material Material;
        }
    }
}
