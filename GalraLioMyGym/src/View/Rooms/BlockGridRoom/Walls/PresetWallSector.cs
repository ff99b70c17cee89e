using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    /// <summary>
    /// Use for wall setups that shouldn't be controlled by room. For example, we have 3 different setups
    /// representing outside and a wall between them: 
    /// Block 0,0: |____| = Outside_0 + insideWall0
    /// Block 1,0: | ___ | = Outside_1 + blank
    /// Block 1,1: ___|  ____| = Outside_2 + insideWall2
    /// </summary>
    public class PresetWallSector : WallSector
    {
        [EditorAssigned][SerializeField] Rotation rotation;
        [EditorAssigned][SerializeField] BorderType borderType;
        [EditorAssigned][SerializeField] int roomBlockX;
        [EditorAssigned][SerializeField] int roomBlockY;
        
        /// <summary>
        /// A new Id is built on each read. Nothing set at runtime affects it.
        /// </summary>
        public override WallSectorId Id =>
            new WallSectorId
            {
                Number = number,
                Type = borderType,
                Rotation = rotation,
                RoomBlock = new RoomCoordinates(roomBlockX, roomBlockY)
            };
    }
}
