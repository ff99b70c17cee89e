using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public class DailyQuestsTimeOutProvider : IDailyQuestsTimeOutProvider
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }
        
        public float GetTimeOutAfter(DailyQuest quest)
        {
            // Backpack quests get no cooldown after a claim; every other type uses the shared
            // quest cooldown.
            return quest.DailyQuestType == Data.Quests.DailyQuest.DailyQuestType.BackPack ? 0 : DataTables.instance.DailyQuestSettings.QuestCooldown;
        }

        public float GetTimeOutAfterDelete(DailyQuest quest)
        {
            // Every discarded quest uses the same discard cooldown, whatever its type.
            return DataTables.instance.DailyQuestSettings.DiscardQuestCooldown;
        }
    }
}
