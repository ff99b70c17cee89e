/*
 * A lootbox whose type and rewards are given to the constructor instead of being generated at
 * random. GenerateRewards returns that same list, so a later Prepare replaces Rewards with a copy
 * of it.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class CustomLootbox : Lootbox
    {

        public CustomLootbox(LootboxType type, params Reward[] rewards)
        {
            Type = type;
            // Rewards is set here, so a CustomLootbox has rewards even before Prepare runs.
            Rewards = rewards.ToList();
        }

        public override LootboxType Type { get; }
        protected override IEnumerable<Reward> GenerateRewards()
        {
            return Rewards;
        }
    }
}
