using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: asks the view to walk a character to a destination; the callback gets the character id and how the move ended.
    /// </summary>
    public class MoveCharacterEvent : StaticEvent<MoveCharacterEvent.Delegate, Person, Destination, IMovementSettingsInfo, Action<int, MovementResult>>
    {
        public delegate void Delegate(Person person, Destination destination, IMovementSettingsInfo movementSettingsInfo, Action<int, MovementResult> onComplete);
    }
}
