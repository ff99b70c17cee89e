/*
 * Adapts a typed spawn-position getter to the untyped ISpawnPositionGetter interface, while
 * CanHandleType reports T so a handler factory can select this getter for matching destinations.
 */
using UnityEngine;
using GalraLio.MyGym.Rooms;


namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    using SE = System.ValueTuple<UnityEngine.Vector3, UnityEngine.Quaternion>;

    public abstract class BaseSpawnPositionGetterFor<T> : ISpawnPositionGetter, ICanHandle<ISpawnPositionGetter>
        where T : Destination
    {
        public SE GetSpawnPositionFor(Destination destination, 
            ICharacterActor forActor, View.Rooms.IRoomView room)
        {
            // A destination that is not a T throws InvalidCastException here, so callers must
            // route only matching destinations.
            return GetLookAtPositionOf((T)destination, room);
        }

        protected abstract SE GetLookAtPositionOf(T destination, 
            View.Rooms.IRoomView room);

        public System.Type CanHandleType => typeof(T);

        public ISpawnPositionGetter Self => this;
    }
}
