using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Pro sport club sign: locked, unlockable, unlocking (with the room's unlock timer) or open;
    /// a tap takes the player to the sport club room.
    /// </summary>
    public sealed class SportClubZoneInfoProvider : UnblockableZoneInfoProvider
    {
        [Inject]
        public LogicSportsmen LogicSportsmen { private get; set; }

        [Inject]
        public IRoomManager RoomManager { private get; set; }

        protected override string ZoneNameKey { get { return "idProSportClub"; } }

        protected override CanUseFeatureResult FeatureAvailable
        {
            get { return LogicSportsmen.CanUseMyFeature; }
        }

        /// <summary>
        /// The sport club room's unlock, while it runs; null otherwise.
        /// </summary>
        protected override ITimedProcess TimedProcess
        {
            get { return RoomManager.Get<SportClubRoom>().Skippable; }
        }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            RoomManager.TryTransitTo(RoomType.SportClub);
        }
    }
}
