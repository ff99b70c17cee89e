/*
 * Handler for the unpacking period while gifts remain: the tree jumps and shows the
 * ready-to-unpack icon, and a tap opens the gift window with the remaining unpack count from the
 * logic.
 */
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenGiftsShouldBeUnpackedHandler : TreeHandler {
        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.GiftsReadyToBeUnpacked;
        public override bool TreeShouldJump => true;

        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGift(), new ChristmasGiftWindowOptions {
                GiftCount = XmasLogic.GiftsToUnpackRemaining
            });
        }
    }
}
