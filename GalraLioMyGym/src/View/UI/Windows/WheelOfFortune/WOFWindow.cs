/*
 * Window for the wheel of fortune, bound to WOFWindowViewModel; it reports its window type and
 * ignores background clicks while the wheel is spinning, so a spin cannot be cut off by closing.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.WheelOfFortune
{
    public class WOFWindow : Window<WOFWindowViewModel>
    {
        public override WindowType Type
        {
            get
            {
                return new WheelOfFortuneWindowType();
            }
        }

        public override void OnBackgroundClick()
        {
            if (ViewModel.IsSpinning) { return; }
            base.OnBackgroundClick();
        }

    }
}
