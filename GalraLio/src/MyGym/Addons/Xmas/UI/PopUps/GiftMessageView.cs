/*
 * Base view for a gift message: Init stores the gift for subclasses to read, and Hide shrinks the
 * object to zero scale after a delay and then destroys it.
 */
using GalraLio.MyGym.Addons.Xmas.Logic;
using UnityEngine;

namespace GalraLio.MyGym.Addons.Xmas.UI.PopUps {
    [RequireComponent(typeof(CanvasGroup))]
    public class GiftMessageView : strange.extensions.mediation.impl.View {
        protected Gift Gift;

        public void Hide(float delay) {
            LeanTween.scale(gameObject, Vector3.zero, 0.2f)
                .setDelay(delay)
                .setEase(LeanTweenType.easeInBack)
                .setOnComplete(() => { Destroy(gameObject); });
        }

        public void Init(Gift gift) {
            Gift = gift;
        }
    }
}
