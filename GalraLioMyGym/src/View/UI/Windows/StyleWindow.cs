/*
 * Hosts the style view model as a window identified by the Style window type, with no options type
 * or behaviour of its own.
 */
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class StyleWindow : Window<StyleWindowViewModel>
    {
        public override WindowType Type
        {
            get { return new Style(); }
        }
    }
}
