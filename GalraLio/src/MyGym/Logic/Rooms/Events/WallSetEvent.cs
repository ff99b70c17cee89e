/*
 * Declares a static event whose handlers get a room name and an integer index.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Rooms.Events
{
    public class WallSetEvent : StaticEvent<WallSetEvent.Delegate, string, int>
    {
        public delegate void Delegate(string roomName, int idx);
    }
}
