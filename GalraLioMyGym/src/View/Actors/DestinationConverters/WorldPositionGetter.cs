/*
 * Converts a destination into the world point a person should move to. WorldPositionGetter asks
 * its factory for the handler matching the destination's runtime type, and the generic base casts
 * the destination and dispatches to the override. The coordinate, zone and equipment handlers each
 * find a base point. When DistanceMultiplier is non-zero, they push that point along the line from
 * the person through it by agent radius times the multiplier. Missing rooms or equipment yield the
 * zero vector after logging.
 */
using System;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using GalraLio.MyGym.Rooms;
using Debug = GalraLio.Debug;
using System.Linq;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public abstract class WorldPositionGetterFor<T> : IWorldPositionGetter, ICanHandle<IWorldPositionGetter>
        where T : Destination
    {
        /// <summary>
        /// The cast succeeds only for destinations of type T, which is what the factory match on
        /// CanHandleType selects.
        /// </summary>
        public Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson)
            => GetWorldPositionOf((T)destination, forPerson);

        protected abstract Vector3 GetWorldPositionOf(T destination, IPersonView forPerson);

        public Type CanHandleType => typeof(T);

        public IWorldPositionGetter Self => this;
    }

    public class WorldPositionGetter : IWorldPositionGetter
    {
        [Inject] public WorldPositionGetterFactory Factory { get; set; }

        public Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson)
        {
            var getter = Factory.GetterFor(destination);
            return getter.GetWorldPositionOf(destination, forPerson);
        }
    }

    public class CoordinatesWorldPositionGetter : WorldPositionGetterFor<CoordinatesDestination>
    {
        protected override Vector3 GetWorldPositionOf(CoordinatesDestination destination, IPersonView forPerson)
        {
            Vector3 position = forPerson.ConvertRoomCoordinatesToWorldPoint(destination.Coordinates);

            // Example: the person is at (0,0,0), the point is (4,0,0), the radius is 0.5 and the
            // multiplier is 2, giving (5,0,0). A multiplier of -1 gives (3.5,0,0), pulling the
            // point toward the person. If the point equals the person's position, normalized
            // yields zero and there is no offset.
            if (destination.DistanceMultiplier != 0)
            {
                position = position + (position - forPerson.Position).normalized * (forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
            }

            return position;
        }
    }

    class ZoneDestinationWorldPositionGetter : WorldPositionGetterFor<ZoneDestination>
    {
        [Inject] public IRoomManager RoomManager { get; set; }

        protected override Vector3 GetWorldPositionOf(ZoneDestination destination, IPersonView forPerson)
        {
            // With no room name, the first room whose view has the zone is chosen. Otherwise the
            // named room is fetched.
            var room = destination.RoomName == null
                ? RoomManager.AllRooms.FirstOrDefault(r => RoomManager.GetView(r.Type).HasZone(destination.ZoneName))
                : RoomManager.Get(destination.RoomName.Value);

            if (room != null)
            {
                var roomView = RoomManager.GetView(room.Type);
                Vector3 zonePos;
                // A new random point is generated on every call, so repeated requests for the same
                // zone give different targets.
                if (roomView.GenerateRandomPointInsideZone(destination.ZoneName, out zonePos))
                {
                    // With a zero multiplier, the raw random point is returned below.
                    if (destination.DistanceMultiplier.Equals(0f) == false)
                    {
                        return zonePos + (zonePos - forPerson.Position).normalized * (forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
                    }
                }
                else
                {
                    Debug.LogErrorFormat(string.Format("Room Zone named '{0}' not found in room '{1}'.", destination.ZoneName, room.Type));
                }
                return zonePos;
            }
            else
            {
                Debug.LogErrorFormat(string.Format("Cannot find room with zone {0}",  destination.ZoneName));
                // default is Vector3.zero here.
                return default;
            }
        }
    }

    class EquipmentWorldPositionGetter : WorldPositionGetterFor<EquipmentDestination>
    {
        [Inject] public strange.extensions.injector.impl.LazyInject<IEquipmentInteractionProvider> EquipmentInteractionProvider { get; set; }

        protected override Vector3 GetWorldPositionOf(EquipmentDestination destination, IPersonView forPerson)
        {
            var equipmentActor = EquipmentInteractionProvider.Value.GetEquipmentActor(destination.EquipmentId);
            if (equipmentActor != null)
            {
                var namePrefix = destination.NavPointNamePrefix;
                var person = forPerson;
                // With a prefix, the closest matching navigation point is used. Otherwise the
                // closest approaching point for the destination's ExerciseTier is used. Both are
                // filtered by the person's navigation area mask.
                var point = namePrefix != null
                    ? equipmentActor.GetClosestNavigationPoint(person.Position, person.NavigationAreaMask, namePrefix)
                    : equipmentActor.GetClosestApproachingPoint(person.Position, person.NavigationAreaMask, destination.ExerciseTier);

                var worldLinePoint = point.position;

                if (destination.DistanceMultiplier != 0f)
                {
                    worldLinePoint = worldLinePoint + (worldLinePoint - forPerson.Position).normalized * (forPerson.NavigationAgentRadius * destination.DistanceMultiplier);
                }
                return worldLinePoint;
            }
            else
            {
                // Missing equipment is logged and yields the zero vector.
                Debug.LogFormat("Equipment actor with id {0} not found! Cannot move to equipment.", destination.EquipmentId);
                return default;
            }
        }
    }
}
