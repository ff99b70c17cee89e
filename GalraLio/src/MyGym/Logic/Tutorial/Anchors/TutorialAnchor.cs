/*
 * Marks a UI object with an editor-set tutorial anchor type. Rect looks up the RectTransform on
 * each access.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public class TutorialAnchor : MonoBehaviour
    {
        [SerializeField]
        [EditorAssigned]
        protected TutorialAnchorType type;

        public TutorialAnchorType Type => type;

        public RectTransform Rect => GetComponent<RectTransform>();
    }
}
