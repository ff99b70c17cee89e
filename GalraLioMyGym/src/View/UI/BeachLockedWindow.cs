/*
 * Declares the beach-locked window: a FeatureLockedWindow whose Type reports a new BeachLocked
 * instance.
 */
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI
{
    public class BeachLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type { get { return new BeachLocked(); } }
    }
}
