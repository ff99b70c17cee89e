using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    /*! en
 * \brief A event class for RoomSizeUpdated.
 *        Sent when room size has been modified.
 */
    public class RoomSizeUpdatedEvent : StaticEvent<RoomSizeUpdatedEvent.Delegate, string, RoomData, IRoomSetupDataInfo>
    {
        public delegate void Delegate(string roomName, RoomData roomData, IRoomSetupDataInfo roomSetupDataInfo);
    }
}
