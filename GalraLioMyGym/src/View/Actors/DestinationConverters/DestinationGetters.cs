using System;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors.DestinationConverters
{
    /// <summary>
    /// A handler that serves one Destination subtype; Self is the handler as the service it
    /// provides.
    /// </summary>
    public interface ICanHandle<T>
    {
        Type CanHandleType { get; }
        T Self { get; }
    }

    /// <summary>
    /// Where in the world a person should go for a destination.
    /// </summary>
    public interface IWorldPositionGetter
    {
        Vector3 GetWorldPositionOf(Destination destination, IPersonView forPerson);
    }

    /// <summary>
    /// Where a character looks for a destination.
    /// </summary>
    public interface ILookAtPositionGetter
    {
        Vector3 GetLookAtPositionFor(Destination destination, ICharacterActor forActor);
    }

    /// <summary>
    /// Where and facing which way a character appears for a destination, in the given room.
    /// </summary>
    public interface ISpawnPositionGetter
    {
        (Vector3, Quaternion) GetSpawnPositionFor(Destination destination, ICharacterActor forActor = null, IRoomView roomView = null);
    }
}
