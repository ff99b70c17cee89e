/*
 * The medium lootbox always holds a single coin reward. Min and max are equal, so it gives 30
 * coins whether or not MaxPrize is set.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class MediumLootbox : Lootbox
    {
        public override LootboxType Type => LootboxType.Medium;
        protected override IEnumerable<Reward> GenerateRewards()
        {
            yield return new CurrencyReward(RndRange(30, 30).Of<Coins>());
        }
    }
}
