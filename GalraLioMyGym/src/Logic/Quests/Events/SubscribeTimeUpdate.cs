/*
 * Declares three static events. Two pass a time-based quest for subscribing to or unsubscribing
 * from time updates. The third reports a claimed lane quest together with an int index, and each
 * event's generic arguments match its delegate's parameters.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.SportQuest.SportLaneQuest;

namespace GalraLio.MyGym.Logic.Quests.Events
{
    public class SubscribeTimeUpdate : StaticEvent<SubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }

    public class UnSubscribeTimeUpdate : StaticEvent<UnSubscribeTimeUpdate.Delegate, IBaseQuestLogicTime>
    {
        public delegate void Delegate(IBaseQuestLogicTime quest);
    }

    public class LaneQuestClaimedEvent : StaticEvent<LaneQuestClaimedEvent.Delegate, LaneQuestLogic, int>
    {
        public delegate void Delegate(LaneQuestLogic quest, int questIndex);
    }
}
