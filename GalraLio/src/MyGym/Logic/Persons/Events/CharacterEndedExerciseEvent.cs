/*
 * Declares a static event whose handlers receive the person, equipment, exercise, initiator and
 * flags, subscribed through the StaticEvent base with the matching delegate.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterEndedExerciseEvent : StaticEvent<CharacterEndedExerciseEvent.Delegate,
        Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
    {
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
    }
}
