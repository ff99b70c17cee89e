/*
 * Serves as the base for shop commands. It gives two ways to cover a shortfall by converting bucks
 * into the missing currencies, plus a direct purchase of one sport resource. The generic helper
 * gets the price shortage from the profile and cancels through the purchase protocol when the
 * shortage lists resources or FitBucks returns a value. Otherwise it converts the shortage
 * currencies and confirms the purchase from the conversion's success callback. The sport resource
 * helper handles only coin-only prices: it converts the missing coins, then calls TryBuy and
 * reopens the shop on that resource.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.Windows.Locks;
using GalraLio.Utils;
using UnityEngine;
using PlayerProfileSlice = GalraLio.MyGym.Logic.PlayerProfile.IPlayerProfileManager;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public abstract class PurchaseCommand : Command
    {
        [Inject]
        public ShoppingProvider ShoppingProvider { get; set; }

        [Inject]
        public ICoroutineProvider Coroutiner { get; set; }

        [Inject]
        public PlayerProfileSlice PlayerProfile { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public IShopPurchaseProtocol<EstateShopItem> EstateShop { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public SaveRequested SaveRequested { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public IStorage Storage { get; set; }

        [Inject]
        public ItemBought ItemBought { get; set; }

        protected void BuyWithBucksInsteadOfCurrencies<T>(IShopPurchaseProtocol<T> protocol)
            where T : ShopItem
        {
            var itemPrice = protocol.ItemToBuy.Price;
            var priceShortage = PlayerProfile.GetPriceShortage(itemPrice);
            // A shortage with any resources, or one for which FitBucks returns non-null, cancels
            // through the protocol and does not convert.
            if (priceShortage?.Resources.Count > 0
                || priceShortage?.FitBucks() != null)
            {
                protocol.CancelPurchase();
                return;
            }

            // The analytics category defaults to the item's category, and estate items use the
            // estate's name id instead.
            var category = protocol.ItemToBuy.Category;
            if (protocol.ItemToBuy is EstateShopItem estateShopItem)
            {
                category = estateShopItem.Estate.locNameId;
            }

            // The protocol's CancelPurchase is passed as the failure callback, so a failed
            // conversion cancels the purchase.
            PlayerProfile.BuyCurrenciesForBucks(priceShortage.Currencies, new SpendingInfo(protocol.ItemToBuy.Category + " with Conversion", category), () =>
            {
                // We want to trigger buy item after currency update
                // Otherwise we have no money to trigger BuyEstate command
                protocol.ConfirmPurchase();
            }, protocol.CancelPurchase);
        }

        protected void BuyWithBucksInsteadOfCurrencies(SportResourcesShopItemViewModel viewItem, SportResourceShopItem item)
        {
            var itemPrice = item.Price;
            // Prices that include anything other than coins make the method return without any
            // effect.
            if (!itemPrice.IsCoinsOnly()) return;

            var coinsWithDiscount = itemPrice.Currencies.OfType<Coins>().First();
            // The shortfall is the discounted coin price minus the wallet's coins. For example, a
            // price of 500 with 320 in the wallet converts 180 coins.
            var missedCoins = new Coins(coinsWithDiscount.Amount - Wallet.GetAmountOf(CurrencyType.Coins));
            PlayerProfile.BuyCurrenciesForBucks(
                new List<ICurrency> {CurrencyExt.Of<Coins>(missedCoins.Amount)},
                new SpendingInfo(item.Category, "BuyWithBucks"),
                () =>
                {
                    // The purchase runs only after the conversion succeeds. On success it resets
                    // the item's skip flags and reopens the shop focused on the bought resource.
                    if (TryBuy(item))
                    {
                        viewItem.ForceShowSkip = false;
                        viewItem.SkipAvailable = true;
                        var options = new ShopWindowOptions { ShowResource = item.StorableType };
                        WindowWithOptionsRequest.Dispatch(new XShop(), options);
                    }
                });
        }

        public bool TryBuy(SportResourceShopItem item)
        {
            var debitInfo = new SpendingInfo("SportResource", item.StorableType.Id);
            // The tutorial flag is read once and used both to skip the capacity check and as an
            // argument to AddResource.
            var tutorialIsRunning = LogicTutorial.IsAnyTutorialRunning;
            if (!tutorialIsRunning)
            {
                // A full storage only logs a warning here; spending and adding still go ahead.
                if (!Storage.CanAcceptResourcesCompletely(new Dictionary<StorableType, int> { { item.StorableType, 1 } }))
                {
                    Debug.LogWarning($"Can't add resource {item.Id} to storage - storage is full.");
                }
            }

            // If SpendMoney fails, the method returns false without touching storage.
            if (PlayerProfile.SpendMoney(item.Price, debitInfo))
            {
                // If the add fails after the money was spent, the method logs an error and returns
                // false without further action.
                if (Storage.AddResource(item.StorableType, 1, tutorialIsRunning, new SpendingInfo("Shop", item.StorableType.ToString())))
                {
                    // On success, a save is requested, then the achievement event is sent, then
                    // ItemBought is dispatched, and only then does the method return true.
                    SaveRequested.Dispatch(SaveType.OnThisFrame);
                    StaticEvent<Logic.Achievements.BuySportResource.Delegate, SportResourceShopItem>.Send(item);
                    ItemBought.Dispatch(item);
                    return true;
                }

                Debug.LogError($"Can't add bought resource {item.Id} to storage");
            }

            return false;
        }
    }
}
