using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.Utils {
    /// <summary>
    /// Rotations about the up axis for the sides of a room block: Angles holds the quarter turns
    /// for North, East, South and West in that order, and FromSide turns a block side (corners
    /// included) into its rotation, 45 degrees per step of BlockSide clockwise from North.
    /// </summary>
    public static class Rotation {
        public static readonly Quaternion[] Angles = {
            FromSide(BlockSide.North),
            FromSide(BlockSide.East),
            FromSide(BlockSide.South),
            FromSide(BlockSide.West),
        };

        public static Quaternion FromSide(BlockSide side) {
            return Quaternion.AngleAxis((int) side * 45 % 360, Vector3.up);
        }
    }
}
