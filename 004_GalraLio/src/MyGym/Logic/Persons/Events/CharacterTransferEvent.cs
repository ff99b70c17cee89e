using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Raised with the person and the name of the room involved.
    /// </summary>
    public class CharacterTransferEvent : StaticEvent<CharacterTransferEvent.Delegate, Person, string>
    { 
        public delegate void Delegate(Person person, string roomName);
    }
}
