/*
 * Creates daily quests in batches or as a replacement for one quest. It also reports the quest
 * count per level, the maximum, and the level that unlocks each slot.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public interface IDailyQuestGenerator
    {
        DailyQuest ReCreateQuest(DailyQuest quest);
        IEnumerable<DailyQuest> Create(int count);
        int GetQuestsCount(int level);
        int MaxDailyQuests { get; }

        int SlotUnlockLevel(int slot);
    }
}
