namespace GalraLio.MyGym.Data.Quests.DailyQuest
{
    public enum DailyQuestType
    {
        Stats, Exercise, ExerciseTier, ExerciseTotal, Equipment, VisitorQuest, DailyQuest, BuyEquip,
        // The last three are never picked at random for a new daily quest.
        ClaimDailyReward, VideoAd, BackPack
    }
}
