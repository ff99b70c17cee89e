/*
 * Carries the single reason the warning window explains. Default-constructed, Reason holds the
 * enum's zero value.
 */
#region

using GalraLio.MyGym.View.UI.Windows.General;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftWarningWindowOptions : IWindowOptions
    {
        public WarningReason Reason { get; set; }
    }
}
