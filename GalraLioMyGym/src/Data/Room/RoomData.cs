/*
 * Room save records. RoomData keeps the current size, block saves, expansion level and expansion
 * unlock timer, writing only [JsonProperty] members. Each block stores its coordinates, floor tile
 * ids, a default wall and an int-to-int wall map.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    [JsonObject]
    public class RoomBlockSave
    {
        public RoomCoordinates coordinates;
        public int[] floorTiles;
        public int defaultWall;
        public IDictionary<int, int> walls;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class RoomData
    {
        [JsonProperty]
        public RoomCoordinates currentSize;

        [JsonProperty]
        public List<RoomBlockSave> blocks;

        [JsonProperty]
        public int expandLevel;

        [JsonProperty]
        public TimerFloat expandUnlockTimer;
    }
    
}
