using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    /// <summary>
    /// Asset with a reorderable array of AnimationClips, created from the asset menu.
    /// </summary>
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: AnimationClip")]
    public sealed class AnimationClipsList : ScriptableObject
    {
        [ReorderableList]
        public AnimationClip[] array;
    }
}
