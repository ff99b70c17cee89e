/*
 * Immutable value describing one border sector by its type, grid position and rotation. Equality
 * compares all three fields, and both operators and Equals(object) go through it, so sectors can
 * be compared or used as hash keys.
 */
using System;

namespace GalraLio.Shared.Utils
{
	public struct BorderSector : IEquatable<BorderSector>
	{
		public readonly BorderType Type;
		public readonly Position Position;
		public readonly Rotation Rotation;

		public BorderSector(BorderType type, Position position, Rotation rotation)
		{
			this.Type = type;
			this.Position = position;
			this.Rotation = rotation;
		}

		public override string ToString()
		{
			return $"{Type}/{Rotation} at {Position}";
		}

		public bool Equals(BorderSector other)
		{
			return Type == other.Type && Position.Equals(other.Position) && Rotation == other.Rotation;
		}

		public override bool Equals(object obj)
		{
			if (obj is null) return false;

			return obj is BorderSector && Equals((BorderSector) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Folds the fields in with multiply-by-397 and XOR; unchecked lets the
				// multiplication wrap instead of throwing.
				int hashCode = (int) Type;
				hashCode = (hashCode * 397) ^ Position.GetHashCode();
				hashCode = (hashCode * 397) ^ (int) Rotation;
				return hashCode;
			}
		}

		public static bool operator ==(BorderSector left, BorderSector right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(BorderSector left, BorderSector right)
		{
			return !left.Equals(right);
		}
	}
}
