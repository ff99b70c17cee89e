/*
 * Dispatches a spawn-position request: the injected factory picks the getter for the destination,
 * and the call is forwarded unchanged, returning that getter's position and rotation pair.
 */
using strange.extensions.injector.api;
using UnityEngine;
using SE = System.ValueTuple<UnityEngine.Vector3, UnityEngine.Quaternion>;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    public class SpawnPositionGetter : ISpawnPositionGetter
    {
        [Inject]
        public SpawnPositionGetterFactory Factory { get; set; }

        public SE GetSpawnPositionFor(GalraLio.MyGym.Rooms.Destination destination, 
            ICharacterActor forActor, View.Rooms.IRoomView room)
        {
            var positionGetter = Factory.GetterFor(destination);
            return positionGetter.GetSpawnPositionFor(
                destination, forActor, room);
        }
    }
}
