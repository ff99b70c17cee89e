using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the state of a character changes; the old and the new state are sent.
    /// </summary>
    public class CharacterStateChangedEvent : StaticEvent<CharacterStateChangedEvent.Delegate, Person, PersonState, PersonState>
    {
        public delegate void Delegate(Person person, PersonState oldState, PersonState newState);
    }
}
