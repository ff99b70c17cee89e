using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// Overhead action icon that plays one of its animations: rising and fading out (a passing
    /// mood), or jumping (a timer waiting for a tap). The animation runs in the icon's Animator,
    /// whose integer parameter "AnimationType" receives the chosen value.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Animated Action Icon")]
    [DisallowMultipleComponent]
    public class AnimatedActionIcon : SingleActionIcon
    {
        public enum AnimationType
        {
            VerticalFading,
            JumpingTimer,
        }

        private static readonly int animationTypeParameter = Animator.StringToHash("AnimationType");

        private AnimationType _animationType;

        public AnimationType animationType
        {
            get { return _animationType; }
            set
            {
                _animationType = value;
                var animator = GetComponent<Animator>();
                if (animator != null)
                {
                    animator.SetInteger(animationTypeParameter, (int)value);
                }
            }
        }
    }
}
