/*
 * Zone sign template for an unlocked zone that exposes a bindable ObservableList of status icons.
 * The list instance never changes, so views follow its events.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView {

    [Binding]
    public class UnlockedZone : ZoneSignTemplate {
        private readonly ObservableList<ZoneInfoStatusIcon> infoIcons = new ObservableList<ZoneInfoStatusIcon>();

        public UnlockedZone() {
        }

        [Binding]
        public ObservableList<ZoneInfoStatusIcon> InfoIcons {
            get {
                return infoIcons;
            }
        }
    }
}
