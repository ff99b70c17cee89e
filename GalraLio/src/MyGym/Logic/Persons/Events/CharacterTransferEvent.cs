using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Raised with the person and the room involved.
    /// </summary>
    public class CharacterTransferEvent : StaticEvent<CharacterTransferEvent.Delegate, Person, RoomType>
    { 
        public delegate void Delegate(Person person, RoomType roomName);
    }
}
