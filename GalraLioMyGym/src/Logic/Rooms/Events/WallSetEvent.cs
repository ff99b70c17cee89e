/*
 * Static event type carrying a room name and a wall index.
 */
namespace GalraLio.MyGym.Logic.Rooms.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class WallSetEvent : StaticEvent<WallSetEvent.Delegate, string, int>
	{
		public delegate void Delegate(string roomName, int idx);
	}
}
