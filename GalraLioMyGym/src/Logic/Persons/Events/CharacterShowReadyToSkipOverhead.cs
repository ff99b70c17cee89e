using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Person.Info;

namespace GalraLio.MyGym.Logic.Persons.Events
{
    /// <summary>
    /// Static event: the "ready to skip" icon has been put over a character.
    /// </summary>
    public class CharacterShowReadyToSkipOverhead : StaticEvent<CharacterShowReadyToSkipOverhead.Delegate, IPersonInfo>
    {
        public delegate void Delegate(IPersonInfo person);
    }
}
