/*
 * Generic quest signals whose payload is the quest logic object itself, typed by a logic class and
 * its data class. None of them carry [Implements]. DailyQuestReplaced is the only non-generic
 * signal here and carries two DailyQuest values.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.SpecialOffers;

// ReSharper disable once CheckNamespace
namespace GalraLio.MyGym.Core.Strange.Signals
{
    /// <summary>
    /// The constraint requires TLogic to derive from BaseQuestLogic&lt;TLogic, TData&gt;, so each
    /// TLogic/TData pair closes into its own signal type and listeners subscribe per quest kind.
    /// </summary>
    public class QuestCompleted<TLogic, TData> : Signal<TLogic> 
        where TLogic : BaseQuestLogic<TLogic, TData> 
        where TData : BaseQuestData
    {
    }

    public class QuestClaimed <TLogic, TData> : Signal<TLogic> 
        where TLogic : BaseQuestLogic<TLogic, TData> 
        where TData : BaseQuestData
    {
    }

    public class QuestTimeRunOut <TLogic, TData> : Signal<TLogic> 
        where TLogic : BaseQuestLogic<TLogic, TData> 
        where TData : BaseQuestData
    {
    }

    public class DailyQuestReplaced : Signal<DailyQuest, DailyQuest>
    {
    }

    public class QuestSeen <TLogic, TData> : Signal<TLogic> 
        where TLogic : BaseQuestLogic<TLogic, TData> 
        where TData : BaseQuestData
    {
    }
}
