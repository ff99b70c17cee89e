/*
 * Handler for when gifts are waiting to be collected: the tree jumps, and a tap shrinks the
 * overhead icon away while the tree view spawns every available gift.
 */
using DG.Tweening;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenGiftsAreReadyToBeCollectedHandler : TreeHandler {
        public override bool TreeShouldJump => true;

        public override void TapOnTree() {
            if (Icon.gameObject)
                LeanTween.scale(Icon.gameObject, Vector3.zero, 0.2f)
                    .setEase(LeanTweenType.easeInBack)
                    .setOnComplete(() => {
                        // This is checked again because the icon may already be gone when the
                        // tween finishes.
                        if (Icon.gameObject)
                            Object.Destroy(Icon.gameObject);
                    });
            TreeView.GiveAvailableGifts();
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.GiftsReadyToBeCollected;
    }
}
