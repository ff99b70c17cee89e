/*
 * Static event type carrying the Room whose size changed.
 */
namespace GalraLio.MyGym.Logic.Rooms.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class RoomSizeUpdatedEvent : StaticEvent<RoomSizeUpdatedEvent.Delegate, Room>
	{
		public delegate void Delegate(Room room);
	}
}
