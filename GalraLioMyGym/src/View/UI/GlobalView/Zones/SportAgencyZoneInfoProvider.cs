using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Presentation.Openers;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Sport agency sign; the agency opens with the sport club and a player level, without an
    /// unlock timer. A tap does what a tap on the agency building does.
    /// </summary>
    public sealed class SportAgencyZoneInfoProvider : UnblockableZoneInfoProvider
    {
        private SportAgencyOpener _opener;

        [Inject]
        public LogicSportAgency LogicSportAgency { private get; set; }

        protected override string ZoneNameKey { get { return "idSportAgency"; } }

        public override bool ShouldMoveCameraManually { get { return false; } }

        protected override CanUseFeatureResult FeatureAvailable
        {
            get { return LogicSportAgency.CanUseMyFeature; }
        }

        protected override ITimedProcess TimedProcess
        {
            get { return null; }
        }

        /// <summary>
        /// Found in the scene once and cached; searched again while none is found.
        /// </summary>
        private SportAgencyOpener Opener
        {
            get
            {
                if (_opener == null)
                {
                    _opener = Object.FindObjectOfType<SportAgencyOpener>();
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
