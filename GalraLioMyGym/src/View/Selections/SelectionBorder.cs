/*
 * Pulses a root transform forever with DOTween, scaling it from its starting scale to scaleCoef
 * times that scale and back in a yoyo loop. For example, a scale of 1 goes to 1.15 over 0.75s and
 * back. Visibility is the root's active state, and Awake hides the root, so borders start hidden.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.Selections
{
    public class SelectionBorder : MonoBehaviour
    {
        [SerializeField, EditorAssigned] private Transform root;
        [SerializeField, EditorAssigned] private Ease ease = Ease.InOutSine;
        [SerializeField, EditorAssigned] private float scaleCoef = 1.15f;
        [SerializeField, EditorAssigned] private float duration = 0.75f;

        private void Awake()
        {
            root.DOScale(root.transform.localScale * scaleCoef, duration).SetLoops(-1, LoopType.Yoyo).SetEase(ease);
            IsVisible = false;
        }

        public bool IsVisible
        {
            get { return root.gameObject.activeSelf; }
            set { root.gameObject.SetActive(value); }
        }
    }
}
