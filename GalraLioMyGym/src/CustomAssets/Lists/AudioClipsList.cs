/*
 * Holds a reorderable array of audio clips in an asset created from the Kingdom/Lists menu.
 */
using UnityEngine;
using GalraLio.InspectorHelpers;

namespace GalraLio.MyGym.CustomAssets.Lists
{
    [CreateAssetMenu(menuName = "Kingdom/Lists/List of: AudioClip")]
    public sealed class AudioClipsList : ScriptableObject
    {
        [ReorderableList]
        public AudioClip[] array;
    }
}
