/*
 * Settings for a placement search; None is the default value: no start position, heading 0 and
 * both flags off.
 */
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.View.Rooms
{
    public struct FindPlacementOptions
    {
        public RoomCoordinates? StartingSearchPosition;

        public int InitialHeading;

        public bool NoRotate;

        public bool NoObjectsCollisions;

        public static FindPlacementOptions None => default;
    }
}
