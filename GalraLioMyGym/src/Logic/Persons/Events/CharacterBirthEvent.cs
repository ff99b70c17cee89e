/*
 * Static event that carries a spawned person, whether it was restored, and its spawn destination.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterBirthEvent : StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>
    {
        public delegate void Delegate(Person person, bool restored, Destination spawnDestination);
    }
}
