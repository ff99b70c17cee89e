/*
 * Declares the player-profile manager: level, experience, fit points and resource adds, price
 * checks, shortage and availability queries, spending, buying currencies for bucks, and in-app
 * purchases run as a task that yields success. PlayerProfileUpdatedEvent is a parameterless
 * notification delegate.
 */
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.Logic.PlayerProfile
{
    public delegate void PlayerProfileUpdatedEvent();

    public interface IPlayerProfileManager
    {
        int level { get; }
        bool wasFBConnected { get; set; }
        AdvertisementsData adverticementsData { get; }
        
        /// <summary>
        /// Marked Obsolete, so uses are flagged at build time; AddResource is the other way to add
        /// one resource.
        /// </summary>
        [System.Obsolete]
        void AddPriceAsReward(ItemPrice price, SpendingInfo info, bool forceResourceAdd, bool fx = false);
        void AddResource(StorableType type, int value, SpendingInfo info, bool force);
        void AddExperience(int exp);
        bool CanSpend(ItemPrice cost, bool forceFitBucks = false);
        ItemPrice GetPriceShortage(ItemPrice price);
        ItemPrice GetAvailableAmounts(ItemPrice price);
        Task<bool> PurchaseInAppTransactionAsync(InAppItem item);
        void AddFitPoints(int count);
        int GetFitPointsCount();
        void SendNotEnoughMoneyEvent(ItemPrice price, bool useFitbucks);
        bool SpendMoney(ItemPrice price, SpendingInfo info);
        /// <summary>
        /// Unlike the facade overload, sendConversionEvent defaults to true here.
        /// </summary>
        bool SpendMoney(ItemPrice price, SpendingInfo info, out int convertedFitBucks, bool spendBucksIfNecessary, bool sendConversionEvent = true);
        /// <summary>
        /// The outcome comes through callbacks: onSuccess, or onCancel, which may be left null.
        /// </summary>
        void BuyCurrenciesForBucks(System.Collections.Generic.List<ICurrency> currencies, SpendingInfo info, System.Action onSuccess, System.Action onCancel = null);
    }
}
