using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Data.Room
{
    /// <summary>
    /// Where a piece of equipment stands in its room: the grid cell of its corner and its heading
    /// (0..3, quarter turns). Saved with the equipment data.
    /// </summary>
    [Serializable]
    public struct EquipmentPlacement : IEquatable<EquipmentPlacement>
    {
        public RoomCoordinates Position;
        public int Heading;

        public EquipmentPlacement(RoomCoordinates position, int heading)
        {
            Position = position;
            Heading = heading;
        }

        public EquipmentPlacement(int x, int y, int heading) : this(new RoomCoordinates(x, y), heading)
        {
        }

        public bool IsValid() => Position.IsValid;

        public static readonly EquipmentPlacement Invalid = new EquipmentPlacement(RoomCoordinates.InvalidPosition, 0);

        /// <summary>The heading as degrees around the vertical axis.</summary>
        public int GetHeadingDegrees(bool wallMounted) => Heading * 90;

        /// <summary>The nearest heading (0..3) for an angle in degrees.</summary>
        public static int GetHeadingFromDegrees(int degrees) => ((Mathf.RoundToInt(degrees / 90f) % 4) + 4) % 4;

        /// <summary>A model's shift from its cell, turned with this placement's heading.</summary>
        public Vector3 GetShiftRotated(Vector3 shift) => GetShiftRotated(shift, Heading);

        /// <summary>A model's shift from its cell, turned with the heading.</summary>
        public static Vector3 GetShiftRotated(Vector3 shift, int heading) => Quaternion.Euler(0f, heading * 90, 0f) * shift;

        public bool Equals(EquipmentPlacement other) => Position == other.Position && Heading == other.Heading;
        public override bool Equals(object obj) => obj is EquipmentPlacement other && Equals(other);
        public override int GetHashCode() => Position.GetHashCode() * 4 + Heading;
        public static bool operator ==(EquipmentPlacement a, EquipmentPlacement b) => a.Equals(b);
        public static bool operator !=(EquipmentPlacement a, EquipmentPlacement b) => !a.Equals(b);

        public override string ToString() => $"{Position} heading {Heading}";
    }
}
