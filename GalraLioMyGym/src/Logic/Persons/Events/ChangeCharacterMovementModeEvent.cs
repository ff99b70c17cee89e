using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character switches between walking modes.
    /// </summary>
    public class ChangeCharacterMovementModeEvent : StaticEvent<ChangeCharacterMovementModeEvent.Delegate, Person, MovementMode>
    {
        public delegate void Delegate(Person person, MovementMode mode);
    }
}
