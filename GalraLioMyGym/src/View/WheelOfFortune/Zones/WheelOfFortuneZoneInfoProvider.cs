/*
 * Supplies the zone sign for the wheel area. Refresh builds a timer-backed wheel template once the
 * player reaches the unlock level and a locked template before that, and FeatureAvailable reports
 * the same split. Clicking the sign forwards to the scene's WheelOfFortuneOpener. No timed process
 * is exposed.
 */
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.View.UI.GlobalView;
using UnityEngine;

namespace GalraLio.MyGym.View.WheelOfFortune.Zones
{
    public sealed class WheelOfFortuneZoneInfoProvider : UnblockableZoneInfoProvider
    {
        private WheelOfFortuneOpener _opener;

        [Inject]
        public LogicWheelOfFortune LogicWheelOfFortune { private get; set; }

        protected override string ZoneNameKey { get { return "WOFWilUnlockAtHeader"; } }
        public override bool ShouldMoveCameraManually => false;
        public override bool NeedShortSign { get { return true; } }

        private WheelOfFortuneOpener Opener
        {
            get
            {
                // Cached after the first successful lookup. While none is found, each access
                // searches the scene again and the click does nothing.
                if (_opener == null)
                {
                    _opener = Object.FindObjectOfType<WheelOfFortuneOpener>();
                }
                return _opener;
            }
        }

        public override void Refresh()
        {
            if (LogicWheelOfFortune.IsAvailable)
            {
                // Each Refresh builds a new template around the timer the logic holds at that
                // moment, so a timer created later shows only after the next Refresh.
                CurrentTemplate = new WheelOfFortuneZone(LogicWheelOfFortune.Timer);
            }
            else
            {
                CurrentTemplate = new LockedZone();
            }
        }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            Opener?.TryClick();
        }
        
        protected override CanUseFeatureResult FeatureAvailable
        {
            get
            {
                if (LogicWheelOfFortune.IsAvailable)
                {
                    return new CanUseFeatureResult(CanUseFeatureResult.ResultType.CanUse);
                }

                // Anything below the unlock level reports LockedNeededLevel.
                return new CanUseFeatureResult(CanUseFeatureResult.ResultType.LockedNeededLevel);
            }
        }

        protected override ITimedProcess TimedProcess => null;
    }
}
