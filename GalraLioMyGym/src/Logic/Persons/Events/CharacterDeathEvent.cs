/*
 * Static event that announces a character's death by its integer id alone.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    public class CharacterDeathEvent : StaticEvent<CharacterDeathEvent.Delegate, int>
    {
        public delegate void Delegate(int id);
    }
}
