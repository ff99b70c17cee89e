/*
 * Produces a spawn pose at a random position and rotation inside a named zone of a room. Unlike
 * the look-at and world-position getters, it throws instead of falling back to the origin, both
 * for an empty zone name and for a zone the room does not have.
 */
namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    using MyGym.Rooms;
    using MyGym.View.Rooms;
    using System;
    using UnityEngine;

    public class ZoneSpawnPositionGetter : BaseSpawnPositionGetterFor<ZoneDestination>
    {
        protected override (Vector3, Quaternion) GetLookAtPositionOf(ZoneDestination destination, IRoomView room)
        {
            if (string.IsNullOrEmpty(destination.ZoneName))
                throw new Exception(string.Format("Empty room zone name in a '{0}'!", room.RoomName));

            if (room.GenerateRandomPointInsideZone(destination.ZoneName, out var pos, out var rot))
                return (pos, rot);

            throw new Exception(string.Format("Room Zone named '{0}' not found in a room '{1}'.", destination.ZoneName, room.RoomName));
        }
    }
}
