using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the exercise a character is going to do changes.
    /// </summary>
    public class CharacterSwitchPendingExerciseEvent : StaticEvent<CharacterSwitchPendingExerciseEvent.Delegate, Person, Exercise, TimeSpan>
    {
        public delegate void Delegate(Person person, Exercise exercise, TimeSpan duration);
    }
}
