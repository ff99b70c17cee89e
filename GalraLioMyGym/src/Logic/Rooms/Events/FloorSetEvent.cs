/*
 * Static event type carrying a room name and a floor index.
 */
namespace GalraLio.MyGym.Logic.Rooms.Events
{
	using GalraLio.MyGym.Core.EventSystem;

	public class FloorSetEvent : StaticEvent<FloorSetEvent.Delegate, string, int>
	{
		public delegate void Delegate(string roomName, int idx);
	}
}
