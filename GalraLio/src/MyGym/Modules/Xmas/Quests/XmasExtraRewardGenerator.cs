/*
 * Uses a fixed seed to decide whether to add one Xmas currency reward item, and which currency, in
 * the given quantity.
 */
using System;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.MyGym.Logic.Quests.Base;

namespace GalraLio.MyGym.Modules.Xmas.Quests
{
    public class XmasExtraRewardGenerator
    {
        private readonly int seed;

        public XmasExtraRewardGenerator(int seed)
        {
            this.seed = seed;
        }

        public QuestRewards AddExtraReward(QuestRewards rewards, int quantity)
        {
            // A new Random is created with the same seed on every call, so repeated calls return
            // the same choice.
            var rnd = new Random(seed);
            var appearChance = rnd.NextDouble();
            // A first draw below 0.6 adds nothing, which is about 60% of seeds.
            if (appearChance < 0.6) return rewards;
            var valueToGenerate = rnd.NextDouble();

            // Of the remaining seeds, about 15% give candies, 35% give toys and 50% give
            // snowflakes. For example, draws of 0.7 and then 0.3 give toys.
            if (valueToGenerate < 0.15)
                return rewards +
                       new CurrencyQuestRewardItem<Candies>(quantity);
            if (valueToGenerate < 0.5)
                return rewards +
                       new CurrencyQuestRewardItem<Toys>(quantity);
            return rewards +
                   new CurrencyQuestRewardItem<Snowflakes>(quantity);
        }
    }
}
