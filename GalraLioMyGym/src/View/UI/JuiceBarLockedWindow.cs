/*
 * A locked-feature window whose type is JuiceBarLocked, with a new instance created on each read.
 */
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class JuiceBarLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type
        {
            get { return new JuiceBarLocked(); }
        }
    }
}
