/*
 * Plays a card-flip animation on this object's transform with DOTween. Two sequences run at the
 * same time: one pushes the panel along local Z and brings it back, and the other turns it
 * edge-on, snaps it half a turn and turns it face-on again. The callback runs at the edge-on
 * midpoint.
 */
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    public class FlippingPanel : MonoBehaviour
    {
        [SerializeField]
        [EditorAssigned]
        protected float flipSpeed = 1.1f;

        [SerializeField]
        [EditorAssigned]
        protected float moveSpeed = 1.1f;
        
        [SerializeField]
        [EditorAssigned]
        protected Ease ease = Ease.OutBack;
        
        [SerializeField]
        [EditorAssigned]
        protected Ease ease2 = Ease.OutBack;
        
        [SerializeField]
        [EditorAssigned]
        protected Ease moveEase = Ease.OutBack;
        
        [SerializeField]
        [EditorAssigned]
        protected float offsetValue = -50;

        [Binding]
        public void Flip(System.Action callback)
        {
            // Any running tween on this transform blocks the flip, so repeated calls cannot stack
            // rotations.
            if (DOTween.IsTweening(transform))
            {
                Debug.Log("Can't flip - already tweening");
                return;
            }
   
            var moveSequence = DOTween.Sequence();
            // The outward move is relative to the current Z, but the return targets absolute Z 0,
            // so the panel always ends at local Z 0.
            moveSequence.Append(transform.DOLocalMoveZ(offsetValue, moveSpeed).SetRelative().SetEase(moveEase));
            moveSequence.Append(transform.DOLocalMoveZ(0, moveSpeed).SetEase(moveEase));
            moveSequence.Play();
            
            var flipSequence = DOTween.Sequence();
            flipSequence.Append(transform.DORotate(Vector3.up * 90f, flipSpeed).SetEase(ease));
            flipSequence.AppendCallback(() =>
            {
                // At Y 90 the panel is edge-on, so this snap to 270 is hidden. The relative 90
                // that follows then ends it at 360, facing forward again.
                transform.Rotate(Vector3.up, 180f);
                callback();
            });
            flipSequence.Append(transform.DORotate(Vector3.up * 90f, flipSpeed).SetRelative().SetEase(ease2));
            flipSequence.Play();
        }
    }
}
