/*
 * Buys a sport resource for the shop item view model. It finds the scene's BasePresenter to reach
 * the player profile provider and refuses when storage is full outside tutorials. Otherwise it
 * either refreshes the view model from the bought item or falls back to paying with bucks.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuySportResourceCommand : PurchaseCommand
    {
        [Inject] public SportResourcesShopItemViewModel ViewModel { get; set; }

        public override void Execute()
        {
            IPlayerProfileInteractionProvider provider =
                MonoBehaviour.FindObjectOfType<BasePresenter>().playerProfileInteractionProvider;

            SportResourceShopItem item = ViewModel.Data;

            // A full storage blocks buying only when no tutorial is running, so during a tutorial
            // the purchase goes ahead.
            if (provider.storage.IsFull)
            {
                if (!LogicTutorial.IsAnyTutorialRunning)
                {
                    provider.WarnStorageIsFull(true);
                    return;
                }
            }

            if (TryBuy(item))
            {
                // After a successful buy, the lock state and storage count are copied from the
                // item, and skipping is made available without being forced.
                ViewModel.Lock = item.GetLock();
                ViewModel.InStorage = item.Count;
                ViewModel.ForceShowSkip = false;
                ViewModel.SkipAvailable = true;
            }
            else
            {
                BuyWithBucksInsteadOfCurrencies(ViewModel, item);
            }
        }
    }
}
