using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the look of a character changes.
    /// </summary>
    public class CharacterAppearanceChangedEvent : StaticEvent<CharacterAppearanceChangedEvent.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
