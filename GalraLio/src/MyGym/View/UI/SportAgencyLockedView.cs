/*
 * Feature-locked window bound to the sport agency locked window type.
 */
namespace GalraLio.MyGym.View.UI
{
    public class SportAgencyLockedView : FeatureLockedView
    {
        public override WindowType Type
        {
            get { return new WindowTypes.SportAgencyLocked(); }
        }
    }
}
