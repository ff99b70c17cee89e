using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: a character is finishing an exercise; sent before its state changes to ExerciseComplete.
    /// </summary>
    public class CharacterFinishingExerciseEvent : StaticEvent<CharacterFinishingExerciseEvent.Delegate, Person, Equipment, Exercise, ExerciseInitiator, ExerciseFlags>
    {
        public delegate void Delegate(Person person, Equipment equipment, Exercise exercise, ExerciseInitiator initiator, ExerciseFlags flags);
    }
}
