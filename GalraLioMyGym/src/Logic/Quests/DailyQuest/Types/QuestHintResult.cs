/*
 * Outcome of a daily quest hint: Ok reports success with no error id, and Error reports failure
 * with a localization id for the message.
 */
namespace GalraLio.MyGym.Logic.Quests.DailyQuest.Types
{
    public struct QuestHintResult
    {
        public bool   HintPerformed;
        public string ErrorLocId;
        
        public static QuestHintResult Ok    => new QuestHintResult() { ErrorLocId = null,  HintPerformed = true};    
        public static QuestHintResult Error => new QuestHintResult() { ErrorLocId = "cantCompleteDailyQuest",  HintPerformed = false};    
        
    }
}
