using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: asks the view to place a character at a destination at once.
    /// </summary>
    public class TeleportCharacterEvent : StaticEvent<TeleportCharacterEvent.Delegate, Person, Destination>
    {
        public delegate void Delegate(Person person, Destination destination);
    }
}
