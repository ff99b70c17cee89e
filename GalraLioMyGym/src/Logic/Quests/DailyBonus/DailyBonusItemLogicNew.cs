/*
 * Sets up one daily bonus item: Generate takes the given day's random box and that box's random
 * reward, and stores the reward as unclaimed in data until Claim marks it claimed.
 */
using GalraLio.MyGym.Data.DailyBonus;

namespace GalraLio.MyGym.Logic.Quests.DailyBonus
{
    public class DailyBonusItemLogicNew
    {
        public Data.DailyBonus.DailyBonusItemDataNew data;
        public DailyBonusItemLogicNew()
        {
            data = new DailyBonusItemDataNew();
        }

        public void Generate(DailyBonusDay day)
        {
            DailyBonusBox box = day.randomBox;
            DailyBonusReward reward = box.randomReward;

            data.reward = reward.reward;
            data.claimed = false;
        }

        public void Claim()
        {
            data.claimed = true;
        }
    }
}
