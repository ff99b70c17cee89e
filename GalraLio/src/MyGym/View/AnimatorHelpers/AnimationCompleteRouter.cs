/*
 * Receives completion callbacks through an explicitly implemented IAnimationComplete and passes
 * the loop count on to listeners of a lazily created UnityEvent. Listeners subscribe through
 * animationCompleteEvent; until something reads that property no event exists, and completions are
 * dropped.
 */
using GalraLio.MyGym.View.AnimatorHelpers.StateMachineBehaviours;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.AnimatorHelpers {
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/Animator Helpers/Animation Complete Router")]
    public class AnimationCompleteRouter : MonoBehaviour, IAnimationComplete {
        public class AnimationCompleteEvent : UnityEvent<int> {
        };

        private AnimationCompleteEvent _animationCompleteEvent;

        public AnimationCompleteEvent animationCompleteEvent {
            get {
                if (_animationCompleteEvent == null) {
                    _animationCompleteEvent = new AnimationCompleteEvent();
                }
                return _animationCompleteEvent;
            }
        }

        void IAnimationComplete.OnAnimationComplete(int loopCount) {
            if (_animationCompleteEvent != null) {
                _animationCompleteEvent.Invoke(loopCount);
            }
        }
    }
}
