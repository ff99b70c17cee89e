/*
 * Inspector-edited asset that maps currency types to sprites; IconByType returns the sprite of the
 * first list entry whose type matches.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    [CreateAssetMenu(menuName = "MyGym/Icons/Currencies", fileName = "CurrencyIcons")]
    public class CurrencyIcons : ScriptableObject
    {
        [InspectorHelpers.ReorderableList]
        public List<TypedIcon> Icons;

        public Sprite IconByType(CurrencyType type)
        {
            // First throws InvalidOperationException when no entry has the type; with duplicate
            // types, the entry listed earliest wins.
            return Icons.First(icon => icon.Type == type).Icon;
        }

        [System.Serializable]
        public class TypedIcon
        {
            public CurrencyType Type;
            public Sprite Icon;
        }
    }
}
