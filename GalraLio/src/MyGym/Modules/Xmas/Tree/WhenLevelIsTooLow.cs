/*
 * Handler for players below the minimum level: it shows no icon, and a tap opens the locked-gifts
 * window with the required level that the provider passed in from config.
 */
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Modules.Xmas.Tree {
    public class WhenLevelIsTooLow : TreeHandler {
        private readonly int level;

       
        public WhenLevelIsTooLow(int level) {
            this.level = level;
        }

        public override void TapOnTree() {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsLocked(), new ChristmasGiftLockedWindowOptions {
                LevelLock = level
            });
        }

        public override XmasTreeIcon OverheadIconType => XmasTreeIcon.NoIcon;
    }
}
