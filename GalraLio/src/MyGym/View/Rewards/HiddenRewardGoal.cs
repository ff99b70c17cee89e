/*
 * A reward goal whose parent panel stays inactive until a reward animation starts, then slides in
 * from the left, and slides back out and deactivates once hideTime passes. The coroutine started
 * on the first show polls hideTime every frame, and later animation starts and punches push
 * hideTime back, so the panel stays up while rewards keep arriving.
 */
using System;
using System.Collections;
using JetBrains.Annotations;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rewards
{
    using Time = UnityEngine.Time;

    public class HiddenRewardGoal : RewardGoal
    {
        [SerializeField, EditorAssigned] protected GameObject parentObject;
        [SerializeField, EditorAssigned, Range(0.05f, 1)] protected float showTime = 0.1f;
        [SerializeField, EditorAssigned] protected float leftOffset = 150;

        private float hideTime;
        private float showTimeAfterPunchSeconds = 0.7f;
        private float minimumShowTime = 2f;

        public override bool IsHidden => true;

        public override void OnAnimationStart()
        {
            if (parentObject.activeSelf)
            {
                // If the panel is already shown, hideTime grows by minimumShowTime but is capped
                // at 3 s from now: at time 10 with hideTime 12 it becomes min(13, 14) = 13.
                hideTime = Math.Min(Time.time + 3, hideTime + minimumShowTime);
                return;
            }

            hideTime = Time.time + minimumShowTime;
            
            GoalPosition = transform.position;

            var pos = parentObject.transform.localPosition;
            
            // The panel jumps leftOffset units to the left, then tweens back to its saved local
            // position over showTime.
            parentObject.transform.localPosition = pos - Vector3.right * leftOffset;
            LeanTween.moveLocal(parentObject, pos, showTime);
            parentObject.SetActive(true);
            StartCoroutine(DelayedHideCoroutine());
        }

        public override void Init()
        {
            parentObject.SetActive(false);
        }

        public override void Punch()
        {
            base.Punch();
            // A punch keeps the panel up at least 0.7 s after it and never shortens a later
            // hideTime.
            hideTime = Math.Max(Time.time + showTimeAfterPunchSeconds, hideTime);
        }

        private IEnumerator DelayedHideCoroutine()
        {
            while (Time.time <= hideTime)
            {
                yield return null;
            }
            
            // Unity's null check stops the slide-out if the parent was destroyed while the
            // coroutine waited.
            if (!parentObject) yield break;

            var position = parentObject.transform.localPosition;
            
            LeanTween.moveLocal(parentObject, position - Vector3.right * leftOffset, showTime).setOnComplete(() =>
            {
                if (!parentObject) return;
                
                // The original position is put back after the slide-out, so the next show offsets
                // from the resting spot.
                parentObject.transform.localPosition = position;
                parentObject.SetActive(false);
            });
        }
    }
}
