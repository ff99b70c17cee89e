/*
 * Resolves a PersonDestination to a world point by finding the target character's actor through
 * the lazily injected provider, then placing the point on the line from the moving person toward
 * that actor.
 */
using strange.extensions.injector.impl;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public class PersonDestinationWorldPositionGetter : WorldPositionGetterFor<PersonDestination>
    {
        [Inject]
        public LazyInject<IActorsProvider> ActorsProvider { get; set; }

        protected override Vector3 GetWorldPositionOf(PersonDestination personDestination, IPersonView forActor)
        {
            var targetActor = ActorsProvider.Value.GetCharacterActorBy(personDestination.CharacterId);
            return GetNearestWorldPoint(
                forActor, 
                targetActor.position,
                forActor.NavigationAgentRadius,
                personDestination.DistanceMultiplier);
        }

        public Vector3 GetNearestWorldPoint(IPersonView person, Vector3 position, 
            float otherAgentRadius, float distanceMultiplier)
        {
            var destination = person.Position;

            // A zero multiplier keeps the point at the person's own position; otherwise it moves
            // toward position by both radii times the multiplier, e.g. radii 0.5 and 0.5 with
            // multiplier 2 give 2 units.
            if (distanceMultiplier != 0)
            {
                var dest = position - person.Position;

                var distance = otherAgentRadius * distanceMultiplier + person.NavigationAgentRadius * distanceMultiplier;

                destination = person.Position + (dest.normalized * distance);
            }

            return destination;
        }
    }
}
