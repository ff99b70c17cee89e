/*
 * Buys a sport resource shown by the injected view model. A full storage stops the purchase with a
 * warning, unless UltimateShop.ForceBuySportResource is set. On a successful TryBuy, the view
 * model is locked behind a timer started for the item, its storage count is set to the item's
 * count, and skipping is enabled. A failed TryBuy goes to the inherited bucks-for-coins fallback.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Commands.Shop;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuySportResourceCommand : PurchaseCommand
    {
        [Inject]
        public SportResourcesShopItemViewModel ViewModel { get; set; }

        public override void Execute() {
            var playerProfileInteractionProvider = UnityEngine.Object.FindObjectOfType<BasePresenter>().playerProfileInteractionProvider;
            var item = ViewModel.Data;

            if (playerProfileInteractionProvider.storage.isFull && !UltimateShop.ForceBuySportResource) {
                playerProfileInteractionProvider.WarnStorageIsFull(true);
                return;
            }

            if (UltimateShop.TryBuy(item)) {
                ViewModel.Lock = new TimerLock(UltimateShop.AddTimerForItem(item));
                ViewModel.InStorage = item.Count;
                ViewModel.ForceShowSkip = false;
                ViewModel.SkipAvailable = true;
            }
            else {
                BuyWithBucksInsteadOfCoins(ViewModel, item);
            }
        }
    }
}
