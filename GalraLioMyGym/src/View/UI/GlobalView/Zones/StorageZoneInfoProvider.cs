using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Storables.Views;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Storage sign: how full the storage is and whether it can be upgraded; a tap does what a
    /// tap on the storage building does.
    /// </summary>
    public sealed class StorageZoneInfoProvider : ZoneInfoProvider
    {
        private StorageOpener _opener;

        [Inject]
        public IStorage Storage { private get; set; }

        protected override string ZoneNameKey { get { return "idStorage"; } }

        public override bool ShouldMoveCameraManually { get { return false; } }

        /// <summary>
        /// Found in the scene once and cached; searched again while none is found.
        /// </summary>
        private StorageOpener Opener
        {
            get
            {
                if (_opener == null)
                {
                    _opener = Object.FindObjectOfType<StorageOpener>();
                }
                return _opener;
            }
        }

        /// <summary>
        /// Shows the fill state as "count/capacity".
        /// </summary>
        public override void Refresh()
        {
            CurrentTemplate = new StorageZone
            {
                IsFull = Storage.IsFull,
                IsUpgradeAvailable = Storage.CanUpgrade,
                Text = Storage.CountTotal + "/" + Storage.Capacity,
            };
        }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            Opener?.TryClick();
        }
    }
}
