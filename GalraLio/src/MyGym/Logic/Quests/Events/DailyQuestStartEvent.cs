/*
 * Declares a static event whose handlers receive a DailyQuestLogic, with Delegate giving the
 * handler signature.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.DailyQuest;

namespace GalraLio.MyGym.Logic.Quests.Events
{
    public class DailyQuestStartEvent : StaticEvent<DailyQuestStartEvent.Delegate, DailyQuestLogic>
    {
        public delegate void Delegate(DailyQuestLogic quest);
    }
}
