/*
 * Gives the locked-feature window the sport agency window type.
 */
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.View.UI
{
    public class SportAgencyLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type
        {
            get { return new WindowTypes.SportAgencyLocked(); }
        }
    }
}
