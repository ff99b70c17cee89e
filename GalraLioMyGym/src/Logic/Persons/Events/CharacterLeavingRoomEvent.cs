/*
 * Static event that carries the person leaving a room and whether it was kicked.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterLeavingRoomEvent : StaticEvent<CharacterLeavingRoomEvent.Delegate, Person, bool>
    {
        public delegate void Delegate(Person person, bool kicked);
    }
}
