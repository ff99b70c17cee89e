/*
 * Plays a card-flip animation on this object's transform and swaps content halfway through. Flip
 * starts two DOTween sequences that run side by side. One pushes the panel along local Z by
 * offsetValue and brings it back. The other turns it edge-on, runs the caller's callback while the
 * face is hidden, and finishes the turn. A call made while either sequence is still running is
 * ignored.
 */
using System;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    public class FlippingPanel : MonoBehaviour
    {
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected float flipSpeed = 1.1f;
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected float moveSpeed = 1.1f;
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected Ease ease = Ease.OutBack;
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected Ease ease2 = Ease.OutBack;
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected Ease moveEase = Ease.OutBack;
        [UsedImplicitly]
        [SerializeField, EditorAssigned] protected float offsetValue = -50;

        [Binding]
        public void Flip(Action callback)
        {
            // A flip already in progress makes this call return at once, so the callback is not
            // invoked for the dropped request.
            if (DOTween.IsTweening(transform))
            {
                return;
            }
            Sequence moveSequence = DOTween.Sequence();
            // The first leg is relative, and moveSpeed is a duration in seconds. With offsetValue
            // -50 and a start at Z 0, the panel reaches Z -50 after 1.1 s.
            moveSequence.Append(transform.DOLocalMoveZ(offsetValue, moveSpeed).SetRelative(true)
                .SetEase(moveEase));
            // The second leg is absolute, so the panel always ends at local Z 0 whatever Z it
            // started from.
            moveSequence.Append(transform.DOLocalMoveZ(0, moveSpeed).SetEase(moveEase));
            moveSequence.Play();
            Sequence flipSequence = DOTween.Sequence();
            flipSequence.Append(transform.DORotate(Vector3.up * 90, flipSpeed).SetEase(ease));
            flipSequence.AppendCallback(()=>
            {
                // The extra 180 degrees puts the panel edge-on facing the other way, and callback
                // must be non-null here or this throws.
                transform.Rotate(Vector3.up,180);
                callback();
            });
            // The relative +90 completes the turn, and with flipSpeed 1.1 the whole flip lasts 2.2
            // s.
            flipSequence.Append(transform.DORotate(Vector3.up * 90, flipSpeed).SetEase(ease2).SetRelative(true));
            flipSequence.Play();
        }
    }
}
