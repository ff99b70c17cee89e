/*
 * Builds rooms from setup info and data, using construction functions registered per RoomType.
 */
using System;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public interface IRoomFactory
    {
        Room CreateRoom(IRoomSetupDataInfo rsdi, RoomData data);
        void Register(RoomType type, Func<IRoomSetupDataInfo, RoomData, Room> construct);
    }
}
