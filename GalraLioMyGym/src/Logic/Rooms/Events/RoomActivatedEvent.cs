/*
 * Static event type carrying a room name, sent by the room manager on activation.
 */
namespace GalraLio.MyGym.Logic.Rooms.Events
{
	using GalraLio.MyGym.Core.EventSystem;
	using GalraLio.MyGym.Data.Room;

	public class RoomActivatedEvent : StaticEvent<RoomActivatedEvent.Delegate, string>
	{
		public delegate void Delegate(string roomName);
	}
}
