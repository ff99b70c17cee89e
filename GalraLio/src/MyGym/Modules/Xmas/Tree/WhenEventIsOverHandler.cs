/*
 * Handler for the time after the event: it shows no overhead icon, and a tap only logs a warning.
 */
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenEventIsOverHandler : TreeHandler {
        public override void TapOnTree() {
            Debug.LogWarning("Xmas event is over. You shouldn't see the tree at all!");
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.NoIcon;
    }
}
