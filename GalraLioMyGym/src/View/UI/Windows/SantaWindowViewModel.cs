using GalraLio.MyGym.View.UI.Windows.General;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    /// <summary>
    /// View model of the Santa window: only which tab is shown. The tab pages bind to
    /// CurrentTab (or to the IsTabN flags) to show themselves.
    /// </summary>
    [Binding]
    public class SantaWindowViewModel : WindowViewModel
    {
        private int currentTab;

        [Binding]
        public int CurrentTab
        {
            get { return currentTab; }
            private set
            {
                if (currentTab == value)
                    return;
                currentTab = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsTab0));
                OnPropertyChanged(nameof(IsTab1));
            }
        }

        [Binding] public bool IsTab0 => currentTab == 0;
        [Binding] public bool IsTab1 => currentTab == 1;

        /// <summary>Shows the tab with this index (0 for the first).</summary>
        public void SwitchToTab(int index)
        {
            CurrentTab = index;
        }
    }
}
