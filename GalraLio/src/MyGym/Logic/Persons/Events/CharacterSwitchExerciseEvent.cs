/*
 * Static event type whose handlers receive a person, the exercise involved and a float speed.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterSwitchExerciseEvent : StaticEvent<CharacterSwitchExerciseEvent.Delegate, Person, Exercise, float>
    { 
        public delegate void Delegate(Person person, Exercise exercise, float speed);
    }
}
