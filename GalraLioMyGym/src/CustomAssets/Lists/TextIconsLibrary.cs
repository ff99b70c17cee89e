/*
 * Maps tag strings such as @arms@ to sprites for inline text icons, and maps stat indexes 0 to 3
 * (cardio, torso, arms, legs) to their tags and sprites. Lookups take the first entry whose name
 * starts the given string, so entry order matters when one name is a prefix of another.
 */
using System;
using GalraLio.InspectorHelpers;
using UnityEngine;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/Text Icons Library")]
    public sealed class TextIconsLibrary : ScriptableObject
    {
        [ReorderableList]
        public NamedIcon[] icons;

        [Serializable]
        public struct NamedIcon
        {
            public string name;
            public Sprite image;
        }

        public int GetIconIndex(string str)
        {
            // Matches when the icon name sits at position 0, that is, as a prefix. Example: with
            // names @arms@ and @legs@, "@legs@ 12" gives the index of @legs@; no match gives -1.
            for (int i = 0; i < icons.Length; i++)
                if (str.IndexOf(icons[i].name) == 0)
                    return i;

            return -1;
        }

        public Sprite GetSprite(string str)
        {
            for (int i = 0; i < icons.Length; i++)
                if (str.IndexOf(icons[i].name) == 0)
                    return icons[i].image;

            // Unmatched strings fall back to the first icon, so icons must not be empty.
            return icons[0].image;
        }

        public int GetIconTextLength(int index)
        {
            // Gives how many characters the tag at that index occupies.
            return icons[index].name.Length;
        }

        public Sprite GetIcon(int index)
        {
            return icons[index].image;
        }

        public string GetStatText(int statIndex)
        {
            string name = "";

            switch (statIndex)
            {
                case 0:
                    name = "@cardio@";
                    break;
                                
                case 1:
                    name = "@torso@";
                    break;
                                
                case 2:
                    name = "@arms@";
                    break;
                                
                case 3:
                    name = "@legs@";
                    break;
            }

            return name;
        }

        public Sprite GetStatIcon(int statIndex)
        {
            switch (statIndex)
            {
                case 0:
                    return GetSprite("@cardio@");
                                
                case 1:
                    return GetSprite("@torso@");
                                
                case 2:
                    return GetSprite("@arms@");
                                
                case 3:
                    return GetSprite("@legs@");
                    
                // Any other index, negative ones included, falls back to the legs icon, while
                // GetStatText returns an empty string for them.
                default:
                    return GetSprite("@legs@");
            }
        }
    }
}
