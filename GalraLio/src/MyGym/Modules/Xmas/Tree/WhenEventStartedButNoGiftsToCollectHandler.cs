/*
 * Handler for the receiving period when nothing is available to collect: it shows the simple icon,
 * and a tap logs its name and opens the gifts-warning window with the not-yet-time-to-unpack
 * reason.
 */
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenEventStartedButNoGiftsToCollectHandler : TreeHandler {
        public override void TapOnTree() {
            Debug.LogWarning("WhenEventStartedButNoGiftsToCollectHandler");

            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsWarning(), new ChristmasGiftWarningWindowOptions {
                Reason = WarningReason.NotYetTimeToUnpack
            });
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.Simple;
    }
}
