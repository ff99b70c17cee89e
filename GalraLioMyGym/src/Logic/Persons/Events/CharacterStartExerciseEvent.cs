/*
 * Declares the static event raised when a person starts an exercise on equipment, carrying the
 * exercise, who started it, its duration, its flags and its playback speed.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character starts an exercise.
    /// </summary>
    public class CharacterStartExerciseEvent : StaticEvent<CharacterStartExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, TimeSpan, ExerciseFlags, float>
    {
        /// <summary>
        /// The parameters follow the same order as the StaticEvent type arguments, so a change to
        /// either list needs the same change to the other.
        /// </summary>
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, TimeSpan duration, ExerciseFlags flags, float speed);
    }
}
