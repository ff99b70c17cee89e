/*
 * Holds the runtime state of one block in a block grid room: its block coordinates, unlock flag,
 * block data, an optional expansion cell, and the conductor that supplies the block size and
 * coordinate mapping. The three position properties all start from blockCoords multiplied by the
 * conductor's blockSize. OriginCoords gives the block's first cell, CenterWorldPosition gives the
 * world point of its middle cell, and LocalPos gives its room-local center.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class BlockRuntimeData
    {
        public RoomConductor RoomConductor { get; set; }

        public bool unlocked;
        public RoomBlock Block;
        public RoomCoordinates blockCoords;
        public UnblockableCell UnblockableCell;

        public BlockRuntimeData(RoomCoordinates blockCoords, bool unlocked, RoomConductor roomConductor)
        {
            this.blockCoords = blockCoords;
            this.unlocked = unlocked;
            RoomConductor = roomConductor;
            UnblockableCell = null;
        }

        public Vector3 CenterWorldPosition
        {
            get
            {
                // Offset from the block's first cell to its middle cell. For example, with
                // blockSize 4 and block (2,1), the origin is (8,4), the offset is (2,2) and the
                // center cell is (10,6), which is then mapped and transformed into world space.
                var relativeCenter =
                    new RoomCoordinates(RoomConductor.RoomSetupDataInfo.blockSize / 2,
                        RoomConductor.RoomSetupDataInfo.blockSize / 2);
                var gridCenter = new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize,
                    blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize) + relativeCenter;
                return RoomConductor.roomObject.transform.TransformPoint(
                        RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(gridCenter));
            }
        }

        public Vector3 LocalPos
        {
            get
            {
                // With no conductor there is no block size to scale by, so the room origin is
                // returned.
                if (RoomConductor == null)
                {
                    return Vector3.zero;
                }

                // Block edge length in local units is cells per block times cell size. For
                // example, blockSize 4 and cellSize 0.5 give 2, so block (1,0) is centered at (3,
                // 0, 1), with grid y mapped to local z.
                var blockSize = RoomConductor.RoomSetupDataInfo.blockSize * RoomConductor.coordsMapper.cellSize;
                return new Vector3(blockCoords.x * blockSize + blockSize * 0.5f, 0,
                    blockCoords.y * blockSize + blockSize * 0.5f);
            }
        }

        public RoomCoordinates OriginCoords
        {
            get
            {
                return new RoomCoordinates(blockCoords.x * RoomConductor.RoomSetupDataInfo.blockSize,
                    blockCoords.y * RoomConductor.RoomSetupDataInfo.blockSize);
            }
        }
    }
}
