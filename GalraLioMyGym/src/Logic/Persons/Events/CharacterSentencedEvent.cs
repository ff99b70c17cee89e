/*
 * Static event that carries the person who has been sentenced.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterSentencedEvent : StaticEvent<CharacterSentencedEvent.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
