/*
 * Declares a window over RateUsViewModel whose Type getter builds a new RateUs on every read.
 */
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI
{
    public class RateUsWindow : Window<RateUsViewModel>
    {
        public override WindowType Type { get { return new RateUs(); } }
    }
}
