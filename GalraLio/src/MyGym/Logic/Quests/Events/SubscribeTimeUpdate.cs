/*
 * Declares a static event whose handlers receive an IBaseQuestLogicTime, with Delegate giving the
 * handler signature.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Logic.Quests.Events
{
    public class SubscribeTimeUpdate : StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }
}
