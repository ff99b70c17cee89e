using GalraLio.MyGym.Presentation.Openers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Headquarters sign; the headquarters are always open, and a tap does what a tap on the
    /// building does.
    /// </summary>
    public sealed class HqZoneInfoProvider : ZoneInfoProvider
    {
        private HqOpener _opener;

        protected override string ZoneNameKey { get { return "idHq"; } }

        public override bool ShouldMoveCameraManually { get { return false; } }

        /// <summary>
        /// Found in the scene once and cached; searched again while none is found.
        /// </summary>
        private HqOpener Opener
        {
            get
            {
                if (_opener == null)
                {
                    _opener = Object.FindObjectOfType<HqOpener>();
                }
                return _opener;
            }
        }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            Opener?.TryClick();
        }
    }
}
