using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character reaches a new level.
    /// </summary>
    public class CharacterLevelUpEvent : StaticEvent<CharacterLevelUpEvent.Delegate, Person, int>
    {
        public delegate void Delegate(Person person, int newLevel);
    }
}
