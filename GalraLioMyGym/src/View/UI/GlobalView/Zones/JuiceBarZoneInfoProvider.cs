using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.JuiceBar.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Juice bar sign: locked, unlockable, unlocking (with the room's unlock timer) or open; a
    /// tap takes the player to the juice bar room.
    /// </summary>
    public sealed class JuiceBarZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject]
        public LogicJuiceBar LogicJuiceBar { private get; set; }

        [Inject]
        public IRoomManager RoomManager { private get; set; }

        protected override string ZoneNameKey { get { return "idJuiceBar"; } }

        protected override CanUseFeatureResult FeatureAvailable
        {
            get { return LogicJuiceBar.CanUseMyFeature; }
        }

        /// <summary>
        /// The juice bar room's unlock, while it runs; null otherwise.
        /// </summary>
        protected override ITimedProcess TimedProcess
        {
            get { return RoomManager.Get<JuiceBarRoom>().Skippable; }
        }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            RoomManager.TryTransitTo(RoomType.JuiceBar);
        }
    }
}
