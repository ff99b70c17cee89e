/*
 * Defines modifiers that change a prepared lootbox's reward list in place. The coins multiplier
 * replaces the box's first coin reward with one whose amount is multiplied.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Rewards.Lootboxes
{
    public abstract class LootboxModifier
    {   
        public abstract void ApplyTo(Lootbox lootbox);
    }

    public class LootboxCoinsMultiplier : LootboxModifier
    {
        private readonly int multiplier;

        public LootboxCoinsMultiplier(int multiplier)
        {
            this.multiplier = multiplier;
        }

        public override void ApplyTo(Lootbox lootbox)
        {
            // Only the first coin reward is changed; other currencies and any further coin rewards
            // stay as they were.
            var coins = lootbox.Rewards.FirstOrDefault(reward => reward is CurrencyReward currencyReward && currencyReward.CurrencyType == CurrencyType.Coins);
            // A box without coins is left unchanged.
            if (coins == null)
                return;

            // The replacement is appended at the end of the list and built from the amount alone;
            // 15 coins with a multiplier of 2 becomes a new reward of 30 coins.
            lootbox.Rewards.Remove(coins);
            lootbox.Rewards.Add(new CurrencyReward((coins.Amount * multiplier).Of<Coins>()));
        }
    }
}
