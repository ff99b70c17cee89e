/*
 * Static event type carrying a RoomType, sent by the room manager on deactivation.
 */
namespace GalraLio.MyGym.Logic.Rooms.Events
{
	using GalraLio.MyGym.Core.EventSystem;
	using GalraLio.MyGym.Data.Room;

	public class RoomDeactivatedEvent : StaticEvent<RoomDeactivatedEvent.Delegate, RoomType>
	{
		public delegate void Delegate(RoomType roomName);
	}
}
