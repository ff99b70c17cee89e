using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Presentation.Providers
{
    public delegate void LevelUpEvent(int level);

    /// <summary>
    /// What other presenters may ask of the player profile presenter: the player's money, level
    /// and storage, whether a price can be paid and what is missing for it. Spending itself goes
    /// through the logic (wallet), not through this provider.
    /// </summary>
    public interface IPlayerProfileInteractionProvider
    {
        /// <summary>Raised with the new level after the logic reports a level-up.</summary>
        event LevelUpEvent onLevelUp;
        int coins { get; }
        int fitBucks { get; }
        int level { get; }
        Cost levelUpReward { get; }
        int experience { get; }
        IStorage storage { get; }
        bool CanSpend(ItemPrice cost);
        /// <summary>The part of the price the player cannot pay now.</summary>
        ItemPrice GetShortageCost(ItemPrice cost);
        void WarnStorageIsFull(bool showWarningFirst);
    }
}
