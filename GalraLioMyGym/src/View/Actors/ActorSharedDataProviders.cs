using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Actors.Helpers;
using UnityEngine;

namespace GalraLio.MyGym.View.Actors
{
    /// <summary>
    /// Data and objects an actor borrows from the presenter that created it, shared by all
    /// actors of that presenter.
    /// </summary>
    public interface IActorSharedDataProvider
    {
    }

    public interface IEquipmentActorSharedDataProvider : IActorSharedDataProvider
    {
        int animationSelectorParameterHash { get; }
        EquipmentMovementMarker movementMarker { get; }
    }

    public interface IFruitTreeActorSharedDataProvider : IActorSharedDataProvider
    {
        GameObject GetCursorObject(IFruitTreeActor actor);
    }

    public interface ICharacterActorSharedDataProvider : IActorSharedDataProvider
    {
        GameObject GetCursorObject(CharacterCursorType type);
        bool GetWorldPositionForDestination(IPersonView forPerson, Destination destination, out Vector3 worldPosition);
    }
}
