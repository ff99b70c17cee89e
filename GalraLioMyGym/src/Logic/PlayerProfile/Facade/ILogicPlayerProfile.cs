/*
 * Exposes the player's level, experience, level thresholds and level-up reward to the presentation
 * profile facade, together with price checks, shortage queries and spending. Through
 * INotifyPropertyChanged, observers can subscribe to property changes.
 */
using System.ComponentModel;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Serialization;
using GalraLio.MyGym.Presentation.Facades.Interfaces.PlayerProfile;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.PlayerProfile.Facade
{
    public interface ILogicPlayerProfile : ILogic<ILogicPlayerProfile, IPresentationPlayerProfile>, INotifyPropertyChanged
    {
        int level { get; }
        
        Cost levelUpReward { get; }

        int experience { get; }

        ExperienceLevels expLevels { get; }

        bool alreadyRateUs { get; set; }

        bool CanSpend(ItemPrice cost, bool forceFitBucks = false);
        ItemPrice GetPriceShortage(ItemPrice price);

        bool SpendMoney(ItemPrice price, SpendingInfo info);
        /// <summary>
        /// The longer overload reports the converted fit bucks through an out value. The caller
        /// also decides whether bucks may be spent when needed and whether a conversion event is
        /// sent.
        /// </summary>
        bool SpendMoney(ItemPrice price, SpendingInfo info, out int convertedFitBucks, bool spendBucksIfNecessary, bool sendConversionEvent);

        void GiveMultiplierLevelUpReward();
        void GiveLevelUpReward();
    }
}
