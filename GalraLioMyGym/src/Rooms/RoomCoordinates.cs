using System;
using System.Collections.Generic;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// A cell (or a size in cells) on a room's floor grid. x runs along the room's width, y along
    /// its depth. Saved with the room and equipment data, so the fields stay plain.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public struct RoomCoordinates : IEquatable<RoomCoordinates>
    {
        public int x;
        public int y;

        public RoomCoordinates(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static readonly RoomCoordinates Zero = new RoomCoordinates(0, 0);
        public static readonly RoomCoordinates One = new RoomCoordinates(1, 1);
        public static RoomCoordinates zero => Zero;
        public static RoomCoordinates one => One;
        public static readonly RoomCoordinates InvalidPosition = new RoomCoordinates(-1, -1);

        public bool IsValid => x >= 0 && y >= 0;

        /// <summary>As a size: at least one cell each way.</summary>
        public bool IsValidSize => x > 0 && y > 0;

        /// <summary>As a size: turned a quarter, width and depth swapped.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public RoomCoordinates SizeRotated => new RoomCoordinates(y, x);

        /// <summary>Cells covered by a size: x × y.</summary>
        public int GetSquare() => x * y;

        public float sqrMagnitude => x * x + y * y;

        public static float Distance(RoomCoordinates a, RoomCoordinates b)
        {
            int dx = a.x - b.x, dy = a.y - b.y;
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        public static RoomCoordinates Round(float x, float y) => new RoomCoordinates(Mathf.RoundToInt(x), Mathf.RoundToInt(y));

        /// <summary>Packs the coordinates into one int (x in the high half, y in the low half); FromInt unpacks.</summary>
        public int ToInt() => (x << 16) | (y & 0xFFFF);

        public static RoomCoordinates FromInt(int value) => new RoomCoordinates(value >> 16, (short)(value & 0xFFFF));

        /// <summary>A size as seen with the given heading (0..3): odd headings swap width and depth.</summary>
        public RoomCoordinates GetOrientedSize(int heading) => GetOrientedSize(this, heading);

        public static RoomCoordinates GetOrientedSize(RoomCoordinates size, int heading) =>
            (heading & 1) == 0 ? size : new RoomCoordinates(size.y, size.x);

        /// <summary>True when this cell lies inside a room of the given size.</summary>
        public bool IsInConstraints(RoomCoordinates roomSize) =>
            x >= 0 && y >= 0 && x < roomSize.x && y < roomSize.y;

        /// <summary>True when an object of the given size placed at this cell lies wholly inside the room.</summary>
        public bool IsInConstraints(RoomCoordinates size, RoomCoordinates roomSize) =>
            x >= 0 && y >= 0 && x + size.x <= roomSize.x && y + size.y <= roomSize.y;

        /// <summary>Moves an object of the given size placed at this cell so that it lies inside the room.</summary>
        public RoomCoordinates ClampToContraints(RoomCoordinates size, RoomCoordinates roomSize) =>
            new RoomCoordinates(Math.Max(0, Math.Min(x, roomSize.x - size.x)), Math.Max(0, Math.Min(y, roomSize.y - size.y)));

        public RoomCoordinates GetNeighbour(BlockSide side)
        {
            switch (side)
            {
                case BlockSide.North: return new RoomCoordinates(x, y - 1);
                case BlockSide.NorthEast: return new RoomCoordinates(x - 1, y - 1);
                case BlockSide.East: return new RoomCoordinates(x - 1, y);
                case BlockSide.SouthEast: return new RoomCoordinates(x - 1, y + 1);
                case BlockSide.South: return new RoomCoordinates(x, y + 1);
                case BlockSide.SouthWest: return new RoomCoordinates(x + 1, y + 1);
                case BlockSide.West: return new RoomCoordinates(x + 1, y);
                case BlockSide.NorthWest: return new RoomCoordinates(x + 1, y - 1);
                default: return this;
            }
        }

        /// <summary>True for the eight cells around this one (not for the cell itself).</summary>
        public bool IsNeighbourTo(RoomCoordinates other)
        {
            int dx = Math.Abs(other.x - x), dy = Math.Abs(other.y - y);
            return Math.Max(dx, dy) == 1;
        }

        /// <summary>The cells of a straight line from <paramref name="from"/> to this cell, both ends included.</summary>
        public IEnumerable<RoomCoordinates> LineFrom(RoomCoordinates from)
        {
            int x0 = from.x, y0 = from.y;
            int dx = Math.Abs(x - x0), sx = x0 < x ? 1 : -1;
            int dy = -Math.Abs(y - y0), sy = y0 < y ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                yield return new RoomCoordinates(x0, y0);
                if (x0 == x && y0 == y)
                    yield break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }

        public static RoomCoordinates operator +(RoomCoordinates a, RoomCoordinates b) => new RoomCoordinates(a.x + b.x, a.y + b.y);
        public static RoomCoordinates operator -(RoomCoordinates a, RoomCoordinates b) => new RoomCoordinates(a.x - b.x, a.y - b.y);
        public static RoomCoordinates operator *(RoomCoordinates a, int k) => new RoomCoordinates(a.x * k, a.y * k);
        public static RoomCoordinates operator *(int k, RoomCoordinates a) => a * k;
        public static bool operator ==(RoomCoordinates a, RoomCoordinates b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(RoomCoordinates a, RoomCoordinates b) => !(a == b);

        public bool Equals(RoomCoordinates other) => this == other;
        public override bool Equals(object obj) => obj is RoomCoordinates other && this == other;
        public override int GetHashCode() => (x * 397) ^ y;
        public override string ToString() => $"({x}, {y})";
    }

    /// <summary>The eight sides around a grid cell or room block, clockwise from North.</summary>
    public enum BlockSide
    {
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest,
    }

    public static class RoomCoordinatesExtensions
    {
        /// <summary>True when a grid position (column, row) names the same cell as the coordinates (x, y).</summary>
        public static bool EqualTo(this Position position, RoomCoordinates coordinates) =>
            position.Column == coordinates.x && position.Row == coordinates.y;
    }
}
