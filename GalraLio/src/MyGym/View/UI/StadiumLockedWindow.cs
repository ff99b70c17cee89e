/*
 * Gives the locked-feature window the stadium window type, with nothing else.
 */
using GalraLio.MyGym.View.UI;

namespace GalraLio.MyGym.View.UI
{
    public class StadiumLockedWindow : FeatureLockedWindow
    {
        public override WindowTypes Type
        {
            get
            {
                return WindowTypes.StadiumLocked;
            }
        }
    }
}
