using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Presentation.Providers
{
    /// <summary>
    /// What other presenters may ask of the rooms presenter: the room views, the active room,
    /// room transitions and the floor and activation events of the rooms.
    /// </summary>
    public interface IClubInteractionProvider
    {
        event FloorPointerClickEvent onFloorPointerClick;
        event RoomDeactivatedEvent onRoomDeactivatedEvent;
        event RoomActivatedEvent onRoomActivatedEvent;
        IDictionary<string, IRoomView> rooms { get; }
        IRoomView activeRoom { get; }
        string activeRoomName { get; }
        IRoomView GetRoom(RoomType type);
        IRoomView GetRoom(string roomName);
        IRoomView GetRoomOfType(RoomType roomType);
        bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null);
        void AllowRoomsActivation(bool allow);
    }
}
