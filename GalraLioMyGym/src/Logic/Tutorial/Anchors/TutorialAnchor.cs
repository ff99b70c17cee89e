/*
 * Marks a UI object as a tutorial target. Its editor-set anchor type identifies it, and Rect
 * fetches its RectTransform on every access.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public class TutorialAnchor : MonoBehaviour
    {
        [EditorAssigned]
        [SerializeField]
        protected TutorialAnchorType type;
        public TutorialAnchorType Type => type;
        public RectTransform Rect => GetComponent<RectTransform>();
    }

    public class TrainersButtonAnchor : TutorialAnchor
    {
    }
}
