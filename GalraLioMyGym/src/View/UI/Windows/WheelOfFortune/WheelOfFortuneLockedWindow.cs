/*
 * Locked-feature window for the wheel of fortune; it only supplies the WheelOfFortuneLocked window
 * type.
 */
using System;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows.WheelOfFortune
{
    public sealed class WheelOfFortuneLockedWindow : FeatureLockedWindow
    {
        public override WindowType Type
        {
            get { return new WheelOfFortuneLocked(); }
        }
    }
}
