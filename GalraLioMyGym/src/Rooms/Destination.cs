using System;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Rooms
{
    /// <summary>
    /// Where a character is sent, spawned or told to look. The view turns each kind into a world
    /// position with the handler registered for its exact type.
    /// </summary>
    [Serializable]
    public abstract class Destination
    {
        protected Destination(float distanceMultiplier = 0f)
        {
            DistanceMultiplier = distanceMultiplier;
        }

        /// <summary>How far from the target to stop, in agent radii (0: at the target itself).</summary>
        public float DistanceMultiplier { get; }

        /// <summary>True when the target can move, so the position must be asked for again on the way.</summary>
        public virtual bool IsDynamic => false;
    }

    /// <summary>A fixed cell of the character's room, with the heading (degrees) to face there.</summary>
    [Serializable]
    public class CoordinatesDestination : Destination
    {
        public CoordinatesDestination(RoomCoordinates coordinates, float heading = 0f)
        {
            Coordinates = coordinates;
            Heading = heading;
        }

        public RoomCoordinates Coordinates { get; }
        public float Heading { get; }

        public override string ToString() => $"coordinates {Coordinates}";
    }

    /// <summary>
    /// A random point of a named room zone. Without a room, the first room that has such a zone
    /// is used.
    /// </summary>
    [Serializable]
    public class ZoneDestination : Destination
    {
        public ZoneDestination(string zoneName, RoomType? roomName = null)
        {
            ZoneName = zoneName;
            RoomName = roomName;
        }

        public string ZoneName { get; }
        public RoomType? RoomName { get; }

        public override string ToString() => RoomName == null ? $"zone {ZoneName}" : $"zone {ZoneName} in {RoomName}";
    }
}
