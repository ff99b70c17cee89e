/*
 * Defines the large lootbox: a fixed coin reward plus a random chance of a small FitBucks reward.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.Utils;
using Random = UnityEngine.Random;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public class BigLootbox : Lootbox
    {
        public override LootboxType Type => LootboxType.Big;

        protected override IEnumerable<Reward> GenerateRewards()
        {
            // Min and max are equal, so this always gives 50 coins whether or not MaxPrize is set.
            yield return new CurrencyReward(RndRange(50, 50).Of<Coins>());

            // Random.value lies in 0 to 1 inclusive, so this is about a one-in-ten chance;
            // MaxPrize does not force it, but when it succeeds MaxPrize makes the amount 2.
            if (Random.value <= 0.1f)
            {
                yield return new CurrencyReward(RndRange(1, 2).Of<FitBucks>());
            }
        }
    }
}
