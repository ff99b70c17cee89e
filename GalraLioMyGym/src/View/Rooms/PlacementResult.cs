/*
 * Result of checking where an object may go in a room: an occupation state plus the floor and wall
 * rectangles, each a position and an oriented size, that it would cover. The single-argument
 * constructor leaves all four rectangles at their defaults. Equals and the two operators compare
 * State alone, while GetHashCode XORs State with all four rectangles.
 */
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;

namespace GalraLio.MyGym.View.Rooms
{
    public struct PlacementResult
    {
        public enum OccupationState
        {
            NoOccupation,
            Invalid,
            OccupiesFloor,
            OccupiesWall,
            OccupiesFloorAndWall
        }

        public PlacementResult(OccupationState state)
        {
            State = state;
            OccupationMapPosition = default(RoomCoordinates);
            OccupationMapOrientedSize = default(RoomCoordinates);
            WallOccupationMapPosition = default(RoomCoordinates);
            WallOccupationMapOrientedSize = default(RoomCoordinates);
        }

        public PlacementResult(
            OccupationState state,
            RoomCoordinates occupationMapPosition,
            RoomCoordinates occupationMapOrientedSize,
            RoomCoordinates wallOccupationMapPosition,
            RoomCoordinates wallOccupationMapOrientedSize)
        {
            State = state;
            OccupationMapPosition = occupationMapPosition;
            OccupationMapOrientedSize = occupationMapOrientedSize;
            WallOccupationMapPosition = wallOccupationMapPosition;
            WallOccupationMapOrientedSize = wallOccupationMapOrientedSize;
        }

        public OccupationState State { get; private set; }

        public RoomCoordinates OccupationMapPosition { get; private set; }

        public RoomCoordinates OccupationMapOrientedSize { get; private set; }

        public RoomCoordinates WallOccupationMapPosition { get; private set; }

        public RoomCoordinates WallOccupationMapOrientedSize { get; private set; }

        /// <summary>
        /// Every state except Invalid counts as valid, including NoOccupation.
        /// </summary>
        public bool IsValid => State != OccupationState.Invalid;

        /// <summary>
        /// True for the three occupying states; NoOccupation and Invalid give false.
        /// </summary>
        public bool HasOccupation => State == OccupationState.OccupiesFloor
            || State == OccupationState.OccupiesWall
            || State == OccupationState.OccupiesFloorAndWall;

        public override bool Equals(object obj)
        {
            // Null and boxed values of other types are never equal to a PlacementResult.
            if (!(obj is PlacementResult)) return false;
            var p = (PlacementResult) obj;
            return p == this;
        }

        public override int GetHashCode()
        {
            return State.GetHashCode()
                ^ OccupationMapPosition.GetHashCode()
                ^ OccupationMapOrientedSize.GetHashCode()
                ^ WallOccupationMapPosition.GetHashCode()
                ^ WallOccupationMapOrientedSize.GetHashCode();
        }

        /// <summary>
        /// Results with the same State but different rectangles compare equal here.
        /// </summary>
        public static bool operator ==(PlacementResult p1, PlacementResult p2)
        {
            // Only the state is compared
            return p1.State == p2.State;
        }

        public static bool operator !=(PlacementResult p1, PlacementResult p2)
        {
            // Only the state is compared
            return p1.State != p2.State;
        }
    }
}
