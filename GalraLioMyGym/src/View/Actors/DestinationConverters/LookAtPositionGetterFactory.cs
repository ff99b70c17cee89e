/*
 * Resolves the world point a character should face for a destination. LookAtPositionGetter asks
 * the injected factory for the handler registered for the destination's runtime type and forwards
 * the call. The shared base casts the destination and calls the type-specific override.
 * Coordinates are mapped through the actor's own room, persons and equipment are found by id
 * through providers, and zones through the club room the actor is in. When a lookup of equipment,
 * room or zone fails, an error is logged and the world origin is returned.
 */
using System;
using GalraLio.MyGym.View.Actors.DestinationConverters;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;
using GalraLio.MyGym.Rooms;
using Debug = GalraLio.Debug;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Logic.Rooms.Facade;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public class LookAtPositionGetterFactory : BaseHandlerFactoryOf<ILookAtPositionGetter>
    {
        /// <summary>
        /// One instance per destination type, created once per factory. Every lookup reuses these
        /// instances, and Init fills their Inject properties after the factory is constructed.
        /// </summary>
        protected override ICanHandle<ILookAtPositionGetter>[] Handlers { get; } = new ICanHandle<ILookAtPositionGetter>[]
        {
            new CoordinatesLookAtPositionGetter(),
            new PersonLookAtPositionGetter(),
            new EquipmentLookAtPositionGetter(),
            new ZoneLookAtPositionGetter(),
        };
    }

    public class LookAtPositionGetter : ILookAtPositionGetter
    {
        [Inject] public LookAtPositionGetterFactory Factory { get; set; }

        /// <summary>
        /// Holds no logic of its own. The factory picks the handler, and the handler computes the
        /// point.
        /// </summary>
        public Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor)
        {
            var getter = Factory.GetterFor(destination);
            return getter.GetLookAtPositionFor(destination, forActor);
        }
    }

    public abstract class BaseLookAtPositionGetterFor<T> : ILookAtPositionGetter, ICanHandle<ILookAtPositionGetter>
        where T : Destination
    {
        /// <summary>
        /// The cast succeeds when the call comes through the factory, which matched on this exact
        /// type. Calling this with another destination type throws InvalidCastException.
        /// </summary>
        public Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor)
            => GetLookAtPositionOf((T)destination, forActor);

        public Type CanHandleType => typeof(T);

        public ILookAtPositionGetter Self => this;

        protected abstract Vector3 GetLookAtPositionOf(T destination, ICharacterActor forActor);
    }

    public class CoordinatesLookAtPositionGetter : BaseLookAtPositionGetterFor<CoordinatesDestination>
    {
        protected override Vector3 GetLookAtPositionOf(CoordinatesDestination destination, ICharacterActor forActor)
        {
            // Uses the room of the actor, not one named by the destination. The coordinates are
            // converted into the room object's local space and then transformed into world space.
            var position = forActor.roomConductor.coordsMapper.ConvertPositionFromRoomCooordinates(destination.Coordinates);
            return forActor.roomConductor.roomObject.transform.TransformPoint(position);
        }
    }

    public class PersonLookAtPositionGetter : BaseLookAtPositionGetterFor<PersonDestination>
    {
        [Inject] public strange.extensions.injector.impl.LazyInject<IActorsProvider> ActorsProvider { get; set; }

        protected override Vector3 GetLookAtPositionOf(PersonDestination destination, ICharacterActor forActor)
        {
            // Looks up the target character by id and faces the position it has at the time of the
            // call.
            var characterActor = ActorsProvider.Value.GetCharacterActorBy(destination.CharacterId);
            return characterActor.position;
        }
    }

    public class EquipmentLookAtPositionGetter : BaseLookAtPositionGetterFor<EquipmentDestination>
    {
        [Inject] public strange.extensions.injector.impl.LazyInject<IEquipmentInteractionProvider> EquipmentProvider { get; set; }

        protected override Vector3 GetLookAtPositionOf(EquipmentDestination destination, ICharacterActor forActor)
        {
            var equipmentActor = EquipmentProvider.Value.GetEquipmentActor(destination.EquipmentId);
            if (equipmentActor != null)
            {
                // With a prefix, the actor faces the navigation point of the equipment that is
                // closest to it among the points matching the prefix and the actor's area mask.
                // Without a prefix, it faces the equipment's own position.
                var namePrefix = destination.NavPointNamePrefix;
                if (namePrefix != null)
                {
                    var navPoint = equipmentActor.GetClosestNavigationPoint(forActor.position, forActor.NavigationAreaMask, namePrefix);
                    return navPoint.position;
                }
                else
                {
                    return equipmentActor.position;
                }
            }
            else
            {
                Debug.LogErrorFormat("Equipment actor with id {0} not found! Cannot look at equipment.", destination.EquipmentId);
                // Logs an error when the equipment is missing and falls back to the world origin.
                return Vector3.zero;
            }
        }
    }

    public class ZoneLookAtPositionGetter : BaseLookAtPositionGetterFor<ZoneDestination>
    {
        [Inject] public strange.extensions.injector.impl.LazyInject<IClubInteractionProvider> ClubInteractionProvider { get; set; }

        protected override Vector3 GetLookAtPositionOf(ZoneDestination destination, ICharacterActor forActor)
        {
            // The room is resolved from the actor's roomName, so a zone name is looked up only in
            // the actor's current room.
            var actorRoom = ClubInteractionProvider.Value.GetRoom(forActor.personInfo.roomName);
            if (actorRoom != null)
            {
                Vector3 zoneCenter;
                if (actorRoom.GetZoneCenter(destination.ZoneName, out zoneCenter))
                    return zoneCenter;
                Debug.LogErrorFormat("Room Zone named '{0}' not found in room '{1}'.", destination.ZoneName, forActor.roomConductor.roomObject.name);
            }
            else
            {
                Debug.LogErrorFormat("Cannot find room '{0}'.", forActor.personInfo.roomName);
            }
            // Both failure paths, a missing zone and a missing room, end here after logging.
            return Vector3.zero;
        }
    }

}
