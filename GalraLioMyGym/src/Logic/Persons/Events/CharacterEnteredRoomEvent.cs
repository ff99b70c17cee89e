/*
 * Static event raised with the person that has just entered a room.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterEnteredRoomEvent : StaticEvent<CharacterEnteredRoomEvent.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
