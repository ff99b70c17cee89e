using System;
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// A event class for CharacterCannotTransferEvent.
    /// Is sent when player trying to transfer character into room that can't hold this character.
    /// </summary>
    public class CharacterCannotTransferEvent : StaticEvent<CharacterCannotTransferEvent.Delegate, Person, string, Type>
    {
        /// <summary>
        /// Handlers get the person, the target room name and the person type the transfer needed.
        /// </summary>
        public delegate void Delegate(Person person, string newRoom, Type newPersonType);
    }
}
