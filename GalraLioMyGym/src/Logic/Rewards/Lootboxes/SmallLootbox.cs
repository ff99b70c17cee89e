/*
 * The small lootbox always holds a single coin reward. Min and max are equal, so it gives 15 coins
 * whether or not MaxPrize is set.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class SmallLootbox : Lootbox
    {
        public override LootboxType Type => LootboxType.Small;

        protected override IEnumerable<Reward> GenerateRewards()
        {
            yield return new CurrencyReward(RndRange(15, 15).Of<Coins>());
        }
    }
}
