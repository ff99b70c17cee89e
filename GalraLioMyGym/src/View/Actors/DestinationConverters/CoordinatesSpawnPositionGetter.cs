/*
 * Turns a coordinates destination into a spawn pose. The room coordinates are mapped into the room
 * object's local space and then transformed to world space. The heading becomes a rotation of that
 * many degrees about the world up axis.
 */
namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    using MyGym.Rooms;
    using MyGym.View.Rooms;
    using UnityEngine;

    public class CoordinatesSpawnPositionGetter : BaseSpawnPositionGetterFor<CoordinatesDestination>
    {
        protected override (Vector3, Quaternion) GetLookAtPositionOf(CoordinatesDestination destination, IRoomView room)
        {
            var coordinates = destination.Coordinates;
            var position = room.RoomConductor.roomObject.transform.TransformPoint(
                room.RoomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(coordinates));
            var rotation = Quaternion.AngleAxis(destination.Heading, Vector3.up);

            return (position, rotation);
        }
    }
}
