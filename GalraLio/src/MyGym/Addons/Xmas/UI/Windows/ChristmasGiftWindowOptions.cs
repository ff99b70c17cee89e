/*
 * Number of gifts the gift window lets the player unpack. The window's default options set it to
 * 10.
 */
#region

using GalraLio.MyGym.View.UI.Windows.General;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasGiftWindowOptions : IWindowOptions
    {
        public int GiftCount { get; set; }
    }
}
