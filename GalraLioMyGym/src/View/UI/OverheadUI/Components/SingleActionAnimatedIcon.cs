/*
 * A SingleActionIcon that finds its "Icon" child image in Start and can prepare that image for an
 * animation. For Shaking it clears the rotation and anchors the image near the bottom with a
 * bottom-centre pivot, so any rotation turns around its bottom edge.
 */
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Single Action Animated Icon")]
    [DisallowMultipleComponent]
    public class SingleActionAnimatedIcon : SingleActionIcon
    {
        public enum Animations { None, Shaking }
        public Animations curAnimation = Animations.None;
        private Image iconImage_ = null;
        private void Start()
        {
            iconImage_ = gameObject.GetComponentInChild<Image>("Icon");
        }

        private void SetupForAnimation(Animations animType)
        {
            switch (animType)
            {
            case Animations.Shaking:
                iconImage_.transform.rotation         = Quaternion.Euler(0, 0, 0);
                // Anchors at the horizontal centre, 20% up the parent. The pivot sits at the
                // image's bottom centre.
                iconImage_.rectTransform.anchorMin = new Vector2(0.5f, 0.2f);
                iconImage_.rectTransform.anchorMax = new Vector2(0.5f, 0.2f);
                iconImage_.rectTransform.pivot     = new Vector2(0.5f, 0.0f);
                break;
            default:
                break;
            }
        }
    }
}
