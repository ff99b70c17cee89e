using GalraLio.MyGym.Logic.Common.SkipLogic;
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

        protected abstract ITimedProcess TimedProcess { get; }

        /// <summary>
        /// CanUse shows status icons, AvailableForUnlock shows the unlock sign, Pending with a
        /// timed process shows a countdown; anything else, including Pending without one, falls back to
        /// LockedZone.
        /// </summary>
        public override void Refresh() {
            // Read once so every branch tests the same result.
            var featAvail = FeatureAvailable;
            if (featAvail.Type == CanUseFeatureResult.ResultType.CanUse) {
                ShowStatusIcons();
            } else if (featAvail.Type == CanUseFeatureResult.ResultType.AvailableForUnlock) {
                CurrentTemplate = new AvailableForUnlockZone();
            } else {
                // TimedProcess is only consulted when the state is Pending.
                ITimedProcess timedProcess = featAvail.Type == CanUseFeatureResult.ResultType.Pending ? TimedProcess : null;
                if (timedProcess != null) {
                    CurrentTemplate = new UnlockingZone(timedProcess);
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
