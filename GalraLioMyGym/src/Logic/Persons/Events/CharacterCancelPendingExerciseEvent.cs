using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character will not do the exercise it was sent to the equipment for.
    /// </summary>
    public class CharacterCancelPendingExerciseEvent : StaticEvent<CharacterCancelPendingExerciseEvent.Delegate, Person, Equipment>
    {
        public delegate void Delegate(Person person, Equipment equipment);
    }
}
