/*
 * Base gift popup that holds the Gift set by Init, which subclasses read later. Hide shrinks the
 * object to zero over 0.2 s after the given delay, then destroys it.
 */
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    [RequireComponent(typeof(CanvasGroup))]
    public class GiftMessageView : strange.extensions.mediation.impl.View
    {
        protected Gift Gift;

        public void Hide(float delay)
        {
            LeanTween.scale(gameObject, Vector3.zero, 0.2f)
                .setDelay(delay)
                .setEase(LeanTweenType.easeInBack)
                .setOnComplete(() => Destroy(gameObject));
        }

        public void Init(Gift gift)
        {
            Gift = gift;
        }
    }
}
