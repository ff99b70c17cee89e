/*
 * Locked-feature window that reports the stadium window type.
 */
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class StadiumLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type => new StadiumLocked();
    }
}
