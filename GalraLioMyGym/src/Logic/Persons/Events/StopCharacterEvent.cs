using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: asks the view to stop a walking character.
    /// </summary>
    public class StopCharacterEvent : StaticEvent<StopCharacterEvent.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
