using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.PlayerProfile;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.GlobalView {
    public abstract class UnblockableZoneInfoProvider : ZoneInfoProvider {
        protected UnblockableZoneInfoProvider() : base() {
        }

        [Inject]
        public IPlayerProfileManager Profile { get; set; }

        protected abstract CanUseFeatureResult FeatureAvailable { get; }

        protected abstract TimerFloat Timer { get; }

        /// <summary>
        /// CanUse shows status icons, AvailableForUnlock shows the unlock sign, Pending with a
        /// timer shows a countdown; anything else, including Pending without a timer, falls back to
        /// LockedZone.
        /// </summary>
        public override void Refresh() {
            // Read once so every branch tests the same result.
            var featAvail = FeatureAvailable;
            if (featAvail.type == CanUseFeatureResult.ResultType.CanUse) {
                ShowStatusIcons();
            } else if (featAvail.type == CanUseFeatureResult.ResultType.AvailableForUnlock) {
                CurrentTemplate = new AvailableForUnlockZone();
            } else {
                // Timer is only consulted when the state is Pending.
                TimerFloat timer = featAvail.type == CanUseFeatureResult.ResultType.Pending ? Timer : null;
                if (timer != null) {
                    CurrentTemplate = new UnlockingZone(timer);
                } else {
                    CurrentTemplate = new LockedZone();
                }
            }
        }
    }

    [Binding]
    public class AvailableForUnlockZone : ZoneSignTemplate {
        public AvailableForUnlockZone() : base() {
        }
    }

    [Binding]
    public abstract class ZoneSignTemplate {
        protected ZoneSignTemplate() {
        }
    }

    [Binding]
    public class LockedZone : ZoneSignTemplate {
        public LockedZone() : base() {
        }
    }
}
