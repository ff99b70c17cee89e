/*
 * Static event that carries the person whose character type has changed.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterTypeChangedEvent : StaticEvent<CharacterTypeChangedEvent.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
