using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character is sent to an equipment to do an exercise there.
    /// </summary>
    public class CharacterSchedulePendingExerciseEvent : StaticEvent<CharacterSchedulePendingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan>
    {
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration);
    }
}
