/*
 * Options for a placement search. None is the all-default value: no starting position, heading 0,
 * and every flag false.
 */
namespace GalraLio.MyGym.View.Rooms
{
    using Data;
    using GalraLio.MyGym.Rooms;

    public struct FindPlacementOptions
    {
        public static FindPlacementOptions None => new FindPlacementOptions();

        public RoomCoordinates? StartingSearchPosition;

        public int InitialHeading;

        public bool NoRotate;

        public bool NoObjectsCollisions;
    }
}
