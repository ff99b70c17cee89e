/*
 * Quest signals: completed, claimed and seen are generic over a quest logic type and its data type
 * and carry the logic instance, while DailyQuestReplaced carries two DailyQuest values.
 */
namespace GalraLio.MyGym.Core.Strange.Signals
{
    using Logic.Quests.Base;
    using Logic.Quests.DailyQuest;
    using Data.Quests;
    using strange.extensions.signal.impl;

    /// <summary>
    /// Each TLogic and TData pair closes to a separate signal type, so listeners bind to one quest
    /// kind at a time.
    /// </summary>
    public class QuestCompleted<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
    {
    }
    
    public class QuestClaimed<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>
        where TData : BaseQuestData
    {
    }

    public class DailyQuestReplaced : Signal<DailyQuest, DailyQuest>
    {
    }
    
    public class QuestSeen<TLogic, TData> : Signal<TLogic>
        where TLogic : BaseQuestLogic<TLogic, TData>      
        where TData : BaseQuestData
    {
    }
}
