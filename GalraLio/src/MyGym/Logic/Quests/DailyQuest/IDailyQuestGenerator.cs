/*
 * Generates daily quests: creates a batch or recreates a single quest, and reports how many quests
 * a level allows, the maximum, and each slot's unlock level.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Quests.Base;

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
