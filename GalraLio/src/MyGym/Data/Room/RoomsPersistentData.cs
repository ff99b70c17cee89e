/*
 * A plain holder for a string-keyed dictionary of RoomData values, with no logic of its own.
 */
using System.Collections.Generic;


namespace GalraLio.MyGym.Data.Room
{
    public class RoomsPersistentData
    {
        public Dictionary<string, RoomData> roomsData;
    }
}
