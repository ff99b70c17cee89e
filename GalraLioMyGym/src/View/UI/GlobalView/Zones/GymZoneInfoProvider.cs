using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    /// <summary>
    /// Sign of the gym itself; the gym is always open, and a tap takes the player into it.
    /// </summary>
    public sealed class GymZoneInfoProvider : ZoneInfoProvider
    {
        [Inject]
        public IRoomManager RoomManager { private get; set; }

        /// <summary>
        /// The zone name keys are "id" followed by the GameZone name, as for the stadium zones.
        /// </summary>
        protected override string ZoneNameKey { get { return "idGym"; } }

        public override void OnSignClicked()
        {
            base.OnSignClicked();
            RoomManager.TryTransitTo(RoomType.Club);
        }
    }
}
