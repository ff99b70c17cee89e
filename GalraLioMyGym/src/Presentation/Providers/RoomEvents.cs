using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// Raised by a room view, with the room's name, when it becomes the active room.
    /// </summary>
    public delegate void RoomActivatedEvent(string roomName);

    /// <summary>
    /// Raised by a room view, with the room's name, when it stops being the active room.
    /// </summary>
    public delegate void RoomDeactivatedEvent(string roomName);

    /// <summary>
    /// Raised by the rooms presenter after a room got its new size.
    /// </summary>
    public delegate void RoomResizedEvent(string roomName, RoomCoordinates newSize);
}
