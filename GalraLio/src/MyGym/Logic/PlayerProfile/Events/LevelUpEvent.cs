/*
 * Static event type whose handlers receive a single integer level.
 */
using GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Logic.PlayerProfile.Events
{
    public class LevelUpEvent : StaticEvent<LevelUpEvent.Delegate, int>
    { 
        public delegate void Delegate(int lvl);
    }
}
