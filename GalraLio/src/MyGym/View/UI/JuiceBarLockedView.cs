/*
 * Locked-feature window for the juice bar, identified by the JuiceBarLocked window type.
 */
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI
{
    public class JuiceBarLockedView : FeatureLockedView
    {
        public override WindowType Type => new WindowTypes.JuiceBarLocked();
    }
}
