/*
 * Rank achievement kinds numbered 0 to 25, as the trailing comments record, with each value taken
 * from its position.
 */
namespace GalraLio.MyGym.Data.RankAchievement
{
    public enum RankAchievementType
    {
        /// <summary>
        /// Inserting a member mid-list shifts every later value and leaves the numbered comments
        /// out of step.
        /// </summary>
        BuyEquipTotal, // 0
        BuyEquip, // 1
        EarnCoins, // 2
        CompleteDailyActivitiesTotal, // 3
        TrainVisitors, // 4
        ExpandGym, // 5
        ReachLevel, // 6
        ReachStyle, // 7
        BuyDecorTotal, // 8
        GetDailyBonus, // 9
        GetDailyBonusDay, // 10
        WatchAd, // 11
        ExpandStorage, // 12
        OpenSportClub, // 13
        OpenSportRoom, // 14
        CompleteTimeQuest, // 15
        CompleteLaneQuest, // 16
        TrainSportsmen, // 17
        BuySportsmen, // 18
        SellSportsmen, // 19
        BuySportResource, // 20
        ExpandSportbench, // 21
        MakeJuice, // 22
        HarvestFruits, // 23
        BuyTree, // 24
        /// <summary>
        /// New members belong after this one, taking 26 onward, so existing values stay the same.
        /// </summary>
        CompleteJuiceQuest, // 25

    }
}
