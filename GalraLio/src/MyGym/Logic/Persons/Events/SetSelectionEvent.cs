/*
 * Static event type whose handlers receive a Person plus selected and focus flags.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class SetSelectionEvent : StaticEvent<SetSelectionEvent.Delegate, Person, bool, bool>
    {
        public delegate void Delegate(Person person, bool selected, bool focus);
    }
}
