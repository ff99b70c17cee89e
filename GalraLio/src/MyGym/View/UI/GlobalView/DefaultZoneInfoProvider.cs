/*
 * Zone info provider that returns an empty name and an empty name key, leaving all other behaviour
 * to ZoneInfoProvider.
 */
using GalraLio.MyGym.Logic;

namespace GalraLio.MyGym.View.UI.GlobalView {
    public class DefaultZoneInfoProvider : ZoneInfoProvider {
        public DefaultZoneInfoProvider() : base() {
        }

        protected override string ZoneNameKey {
            get {
                return string.Empty;
            }
        }

        public override string Name {
            get {
                return string.Empty;
            }
        }
    }
}
