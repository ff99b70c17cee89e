using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Rooms;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: asks the view to turn a character towards a destination.
    /// </summary>
    public class CharacterLookAtEvent : StaticEvent<CharacterLookAtEvent.Delegate, Person, Destination, Action>
    {
        public delegate void Delegate(Person person, Destination lookAtDestination, Action onComplete);

        /// <summary>
        /// Sends the event without a completion callback.
        /// </summary>
        public static void Send(Person person, Destination lookAtDestination)
        {
            Send(person, lookAtDestination, null);
        }
    }
}
