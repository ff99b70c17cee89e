using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: an exercise of a character can now be skipped.
    /// </summary>
    public class CharacterReadyToSkipExerciseEvent : StaticEvent<CharacterReadyToSkipExerciseEvent.Delegate, Person, Equipment, Exercise>
    {
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise);
    }
}
