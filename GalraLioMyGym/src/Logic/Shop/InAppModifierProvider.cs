/*
 * Applies a one-time bank offer bonus. When a paid bank item is bought by a player with no
 * recorded purchase of any bank product, each coin or bucks reward is scaled by the configured
 * coefficient. In every other case the rewards are returned unchanged, and null inputs yield null.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.Logic.Shop
{
    public sealed class InAppModifierProvider : IInAppModifierProvider
    {
        [Inject] public InAppPurchasesProcessor PurchasesProcessor { private get; set; }
        
        public List<ICurrency> GetModifierCurrency(BankShopItem item, List<ICurrency> currentRewards)
        {
            // Returns null, not an empty list, when there are no rewards or no purchase history.
            if ( currentRewards == null )
                return null;

            if ( PurchasesProcessor?.persistentData?.PurchaseHistory == null )
                return null;
            
            // Only history entries whose product id appears in BankConfig count as previous
            // purchases.
            bool hasAnyPurchase =  PurchasesProcessor.persistentData.PurchaseHistory.Exists( historyItem => 
                DataTables.instance.BankConfig.Any(configItem =>
                    configItem.IapProductId == historyItem.inAppId) );

            // Free items and items priced in soft currency never get the bonus.
            if ( hasAnyPurchase || item.IsFree || item.HasSoftPrice )
                return currentRewards;

            var oneTimeCoefficient = DataTables.instance.BankShopConfig.OneTimeOfferCoefficient;
            
            // A new list is built, so the caller's list is not modified.
            var result = new List<ICurrency>();

            foreach ( var currentReward in currentRewards )
                result.Add( GetModifierCurrency( currentReward, oneTimeCoefficient ) );

            return result;
        }

        private ICurrency GetModifierCurrency( ICurrency currency, float coefficient )
        {
            switch ( currency )
            {
                case Coins _:
                    // The cast truncates: 101 with a coefficient of 1.5 gives 151.5, which becomes
                    // 151.
                    return new Coins( (int) (currency.Amount * coefficient) );
                case FitBucks _:
                    return new FitBucks( (int) (currency.Amount * coefficient) );
                default:
                    // Any other currency type passes through unscaled.
                    return currency;
            }
        }
    }
}
