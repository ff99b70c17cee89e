/*
 * Tree handler with no overhead icon whose tap only logs a warning to the Unity console.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class TutorialNeededHandler : TreeHandler {
        public override void TapOnTree() {
            Debug.LogWarning("You need to complete tutorial first, go try this!");
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.NoIcon;
        
    }
}
