/*
 * While enabled, scales the object from its current scale to scaleValue on every axis and back,
 * without end, taking scaleTime for each half cycle. Both enabling and disabling first rewind and
 * kill any running tween. This restores the starting scale and keeps tweens from stacking.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Utils
{
    public class Bump : MonoBehaviour
    {
        [EditorAssigned, SerializeField, Range(0.5f, 2f)]
        protected float scaleValue = 1.1f;
        [EditorAssigned, SerializeField]
        protected float scaleTime = 0.7f;

        private Tweener tween;
        
        private void OnDisable()
        {
            CancelTween();
        }

        void CancelTween()
        {
            if (tween != null)
            {
                tween.Rewind();
                tween.Kill();
                tween = null;
            }
        }

        private void OnEnable()
        {
            CancelTween();
            
            tween = transform.DOScale(Vector3.one * scaleValue, scaleTime).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
