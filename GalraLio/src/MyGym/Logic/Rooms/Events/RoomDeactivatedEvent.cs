/*
 * Static event type whose handlers receive the name of a room.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class RoomDeactivatedEvent : StaticEvent<RoomDeactivatedEvent.Delegate, string>
    {
        public delegate void Delegate(string roomName);
    }
}
