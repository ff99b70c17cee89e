using System;
using System.Collections.Generic;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.Club
{
    /// <summary>
    /// What the room logic asks of the rooms presenter: the rooms on screen, their sizes, their
    /// zones and the transitions between them.
    /// </summary>
    public interface IPresentationClub : IPresenter<IRoomManager, IPresentationClub>
    {
        IEnumerable<IRoomSetupDataInfo> RoomsSetupDataInfo { get; }
        IRoomView GetRoom(RoomType type);
        /// <summary>
        /// Without animate the room takes its new size at once.
        /// </summary>
        void SetSize(string roomName, int expandLevel, RoomCoordinates newSize, List<RoomBlock> unlockedBlocks, bool animate = false);
        int GetRoomZonesCount(string roomName, string zoneNamePrefix);
        bool TransitionToRoomRequest(string roomName, Action<bool> onComplete = null);
        void UpdateStyle();
    }
}
