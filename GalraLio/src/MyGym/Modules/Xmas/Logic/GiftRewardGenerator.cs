/*
 * Turns the running count of opened gifts into a reward from a fixed 40-entry table. Coin entries
 * are multiplied by the player's level at lookup, and any count outside 1 to 40 gets a flat
 * fallback. Resource entries call RandomExpansionResource while the table is built, so their
 * resource type is drawn once per generator instance, not on each lookup.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Modules.Xmas.Currencies;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Logic
{
    public class GiftRewardGenerator
    {
        /// <summary>
        /// Shared by every table entry and by scaled coin rewards; the fallback reward does not use
        /// it.
        /// </summary>
        private static readonly SpendingInfo Info = new SpendingInfo("Christmas", "Gift");

        /// <summary>
        /// Keys are the opened-gift count, starting at 1. Non-coin entries are returned as the same
        /// Reward objects on every lookup. Because XmasLogic owns a single generator, its random
        /// resource picks stay fixed for that object's lifetime.
        /// </summary>
        private readonly IDictionary<int, Reward> simpleRewards = new Dictionary<int, Reward>
        {
            [1] = new CurrencyReward(5.Of<FitBucks>(), Info),
            [2] = new CurrencyReward(3.Of<Candies>(), Info),
            [3] = new CurrencyReward(50.Of<Coins>(), Info),
            [4] = new CurrencyReward(4.Of<Toys>(), Info),
            [5] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [6] = new CurrencyReward(6.Of<Snowflakes>(), Info),
            [7] = new CurrencyReward(15.Of<FitBucks>(), Info),
            [8] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [9] = new CurrencyReward(6.Of<Candies>(), Info),
            [10] = new CurrencyReward(20.Of<FitBucks>(), Info),
            [11] = new CurrencyReward(100.Of<Coins>(), Info),
            [12] = new CurrencyReward(6.Of<Toys>(), Info),
            [13] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [14] = new CurrencyReward(25.Of<FitBucks>(), Info),
            [15] = new CurrencyReward(8.Of<Snowflakes>(), Info),
            [16] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [17] = new CurrencyReward(150.Of<Coins>(), Info),
            [18] = new CurrencyReward(8.Of<Candies>(), Info),
            [19] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [20] = new CurrencyReward(10.Of<Toys>(), Info),
            [21] = new CurrencyReward(30.Of<FitBucks>(), Info),
            [22] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [23] = new CurrencyReward(12.Of<Snowflakes>(), Info),
            [24] = new CurrencyReward(200.Of<Coins>(), Info),
            [25] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [26] = new CurrencyReward(10.Of<Candies>(), Info),
            [27] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [28] = new CurrencyReward(35.Of<FitBucks>(), Info),
            [29] = new CurrencyReward(250.Of<Coins>(), Info),
            [30] = new CurrencyReward(14.Of<Toys>(), Info),
            [31] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [32] = new CurrencyReward(16.Of<Snowflakes>(), Info),
            [33] = new CurrencyReward(300.Of<Coins>(), Info),
            [34] = new CurrencyReward(40.Of<FitBucks>(), Info),
            [35] = new CurrencyReward(12.Of<Candies>(), Info),
            [36] = new ResourcesReward(RandomExpansionResource(), 3, Info, true),
            [37] = new CurrencyReward(12.Of<Toys>(), Info),
            [38] = new CurrencyReward(400.Of<Coins>(), Info),
            [39] = new CurrencyReward(20.Of<Candies>(), Info),
            [40] = new CurrencyReward(50.Of<FitBucks>(), Info),
        };

        /// <summary>
        /// Picks uniformly from the eight Expand and Storage types. The enum name is converted to a
        /// StorableType through its string form.
        /// </summary>
        private static StorableType RandomExpansionResource()
        {
            var allResources = new List<ResourceType>
            {
                ResourceType.Expand_01,
                ResourceType.Expand_02,
                ResourceType.Expand_03,
                ResourceType.Expand_04,
                ResourceType.Storage_01,
                ResourceType.Storage_02,
                ResourceType.Storage_03,
                ResourceType.Storage_04
            };
            // Random.Range with int arguments excludes the upper bound, so the index runs from 0
            // to Count - 1, here 0 to 7.
            return allResources[Random.Range(0, allResources.Count)].ToString().AsStorableType();
        }
        
        public Reward GetReward(int giftNumber, int level)
        {
            // For a missing key TryGetValue leaves reward null, which routes counts such as 0 or
            // 41 to the fallback.
            simpleRewards.TryGetValue(giftNumber, out var reward);
            if (reward == null)
            {
                // Fallback for any count outside the table: a flat 10 coins, not scaled by level
                // and with no SpendingInfo.
                return new CurrencyReward(10.Of(CurrencyType.Coins), null);
            }
            
            // Only coin currency rewards scale with level, and a new reward is built so the table
            // entry keeps its base amount. Example: gift 3 at level 7 gives 50 * 7 = 350 coins,
            // and gift 11 at level 2 gives 200.
            if (reward is CurrencyReward currency && currency.CurrencyType == CurrencyType.Coins)
            {
                reward = new CurrencyReward((currency.Amount * level).Of<Coins>(), Info);
            }
            return reward;
        }
    }
}
