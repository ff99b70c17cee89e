/*
 * Collects the blocks removed by one room change, by coordinates, and those added, with their
 * runtime data, plus a flag for whether applying them should animate.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class RoomDiff
    {
        public List<RoomCoordinates> RemovedBlocks { get; } = new List<RoomCoordinates>();
        public List<BlockRuntimeData> AddedBlocks { get; } = new List<BlockRuntimeData>();
        public bool AnimationsEnabled { get; set; }
    }
}
