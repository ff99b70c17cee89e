/*
 * Feature-locked window registered under the BeachLocked window type.
 */
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
    public class BeachLockedWindow : FeatureLockedWindow
    {
        public override WindowTypes Type => WindowTypes.BeachLocked;
    }
}
