using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Estate;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the quest of a visitor has been claimed.
    /// </summary>
    public class VisitorQuestClaimedRequest : StaticEvent<VisitorQuestClaimedRequest.Delegate, Person>
    {
        public delegate void Delegate(Person person);
    }
}
