/*
 * Handler for when every gift has been unpacked: it shows no overhead icon, and a tap opens the
 * merry-Christmas window without an options object.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenUnpackedAllGiftsHandler : TreeHandler {
        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.NoIcon;

        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasMerryChristmas(), null);
        }
    }
}
