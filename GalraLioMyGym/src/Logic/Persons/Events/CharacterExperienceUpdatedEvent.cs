using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the experience of a character changes.
    /// </summary>
    public class CharacterExperienceUpdatedEvent : StaticEvent<CharacterExperienceUpdatedEvent.Delegate, Person, int>
    {
        public delegate void Delegate(Person person, int experience);
    }
}
