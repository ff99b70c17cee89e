/*
 * Zone info provider for the football stadium zone. It always reports the feature as
 * dependency-locked and exposes no timed process. A sign click runs the base click handling and
 * then dispatches the StadiumLocked window with coming-soon options. The tennis stadium provider
 * dispatches the same window type.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    public sealed class FootballStadiumZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }
        
        protected override string ZoneNameKey { get { return "idFootballStadium"; } }

        public override bool ShouldMoveCameraManually { get { return false; } }

        /// <summary>
        /// The base click handling runs before the window request is dispatched.
        /// </summary>
        public override void OnSignClicked()
        {
            base.OnSignClicked();
            WindowWithOptionsRequest.Dispatch(new StadiumLocked(), new FeatureLockedWindowOptions()
            {
                IsComingSoon = true
            });
        }

        protected override CanUseFeatureResult FeatureAvailable
        {
            // The result is always DependencyLocked, so the zone stays locked whatever the game
            // state.
            get { return new CanUseFeatureResult(CanUseFeatureResult.ResultType.DependencyLocked); }
        }

        protected override ITimedProcess TimedProcess
        {
            // Null, because this zone has no timed process.
            get { return null; }
        }
    }
}
