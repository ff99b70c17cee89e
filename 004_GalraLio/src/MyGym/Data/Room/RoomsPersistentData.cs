using System.Collections.Generic;

using GalraLio.MyGym.Core.Logic;

namespace GalraLio.MyGym.Data.Room
{
    /// <summary>
    /// Room state kept for saving, keyed by a string per room.
    /// </summary>
    public class RoomsPersistentData
    {
        public Dictionary<string, RoomData> roomsData;
    }
}
