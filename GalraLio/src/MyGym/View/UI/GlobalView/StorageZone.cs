/*
 * Zone sign template for storage whose full, upgrade-available and text state are plain bindable
 * properties; setting them raises no change notification.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView {
    [Binding]
    public class StorageZone : ZoneSignTemplate {
        public StorageZone() : base() {
        }

        [Binding]
        public bool IsFull { get; set; }

        [Binding]
        public bool IsUpgradeAvailable { get; set; }

        [Binding]
        public string Text { get; set; }
    }
}
