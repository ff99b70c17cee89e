/*
 * Gives a float timeout for a daily quest, with a separate value after deletion.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest
{
    public interface IDailyQuestsTimeOutProvider
    {
        float GetTimeOutAfter(DailyQuest quest);
        float GetTimeOutAfterDelete(DailyQuest quest);
    }
}
