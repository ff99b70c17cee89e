/*
 * Hosts the Santa view model as a window identified by the Santa window type.
 */
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class SantaWindow : Window<SantaWindowViewModel, SantaWindowOptions>
    {
        public ToggleGroupWithEvents tabsToggleGroup;

        public override WindowType Type
        {
            get { return new Santa(); }
        }

        protected override SantaWindowOptions DefaultOptions
        {
            get { return new SantaWindowOptions(); }
        }

        /// <summary>
        /// Sets the view model and the toggle group to tab 0 together, so the selected tab and the
        /// shown content agree each time options are applied.
        /// </summary>
        protected override void ParseOptions(SantaWindowOptions options)
        {
            ViewModel.SwitchToTab(0);
            tabsToggleGroup.CurrentIndex = 0;
        }
    }
}
