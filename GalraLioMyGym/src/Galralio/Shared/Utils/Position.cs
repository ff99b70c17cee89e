using System;

namespace GalraLio.Shared.Utils
{
    /// <summary>A cell of a grid: its column (growing right) and row (growing up).</summary>
    public struct Position : IEquatable<Position>
    {
        public readonly int Column;
        public readonly int Row;

        public Position(int column, int row)
        {
            Column = column;
            Row = row;
        }

        /// <summary>The same offset turned clockwise by the rotation, e.g. up (0, 1) by 90° gives right (1, 0).</summary>
        public Position RotateBy(Rotation rotation)
        {
            switch (rotation)
            {
                case Rotation.By90Clockwise: return new Position(Row, -Column);
                case Rotation.By180Clockwise: return new Position(-Column, -Row);
                case Rotation.By270Clockwise: return new Position(-Row, Column);
                default: return this;
            }
        }

        public static Position operator +(Position a, Position b) => new Position(a.Column + b.Column, a.Row + b.Row);

        public bool Equals(Position other) => Column == other.Column && Row == other.Row;
        public override bool Equals(object obj) => obj is Position other && Equals(other);
        public override int GetHashCode() => (Column * 397) ^ Row;
        public override string ToString() => $"({Column}, {Row})";
    }
}
