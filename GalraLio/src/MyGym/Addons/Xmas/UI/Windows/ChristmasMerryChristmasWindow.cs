/*
 * Plain greeting window with no options and no custom view model. It only reports its window type.
 */
#region

using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;

#endregion

namespace GalraLio.MyGym.Addons.Xmas.UI.Windows
{
    public class ChristmasMerryChristmasWindow : Window<WindowViewModel>
    {
        public override WindowTypes Type
        {
            get { return WindowTypes.ChristmasMerryChristmas; }
        }
    }
}
