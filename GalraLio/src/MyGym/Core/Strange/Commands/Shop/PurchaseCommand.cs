/*
 * Shared purchase helpers for shop commands that let a player cover a coin shortfall with bucks.
 * Both BuyWithBucksInsteadOfCoins overloads work out how many coins are missing and pass that
 * amount to BuyCoinsForBucks. BuyCoinsForBucks opens the GUIRoot's ConfirmWithBucks popup and
 * wires its callbacks. Those callbacks then either spend bucks, add the coins and run the success
 * action, or send the player to the bank or cancel.
 */
namespace GalraLio.MyGym.Core.Strange.Commands.Shop {
    using strange.extensions.command.impl;
    using GalraLio.MyGym.Data.Interfaces;
    using GalraLio.MyGym.Logic.Shop;
    using GalraLio.MyGym.View.UI.Windows;
    using Commands;
    using Data;
    using Logic.Shop.Elements;
    using View.UI;
    using View.UI.Windows.Shop;
    using GalraLio.MyGym.Core.Analytics;
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.Shop.Facade;
    using GalraLio.MyGym.Logic.Shop.Items;
    using GalraLio.MyGym.View.UI.Audio;

    public abstract class PurchaseCommand : Command {
        [Inject] public LogicUltimateShop UltimateShop { get; set; }

        [Inject] public ICoroutineProvider Coroutiner { get; set; }
        
        [Inject] public IShopPurchaseProtocol<EstateShopItem> EstateShop { get; set; }
        [Inject] public IShopPurchaseProtocol<InteriorShopItem> InteriorShop { get; set; }
        [Inject] public WindowWithOptionsRequestSignal WindowWithOptionsRequestSignal { get; set; }
        
        /// <summary>
        /// For a coin-priced item, this offers to buy the missing coins with bucks and confirms the
        /// protocol's pending purchase on success. Any other cost type cancels the purchase
        /// straight away.
        /// </summary>
        protected void BuyWithBucksInsteadOfCoins<T>(IShopPurchaseProtocol<T> protocol) where T : ShopItem {
            if (protocol.itemToBuy.Cost.type == Cost.CostType.CoinsOnly) {
                var costNeedsCoins = new Cost {
                    type = Cost.CostType.CoinsOnly,
                    value = protocol.itemToBuy.Cost.value - UltimateShop.playerProfile.coins
                };

                // Estate items report their estate's localisation id instead of the category. The
                // as-cast result is only read inside the type check, where it cannot be null.
                var locNameOrCategory = protocol.itemToBuy.Category;
                var item = protocol.itemToBuy as EstateShopItem;
                if (protocol.itemToBuy is EstateShopItem) {
                    locNameOrCategory = item.Estate.locNameId;
                }

                // The protocol's CancelPurchase is passed as the cancel action, so every
                // cancelling path of the popup reports back to the protocol.
                BuyCoinsForBucks(costNeedsCoins, new MoneyInfo(protocol.itemToBuy.Category + " with Conversion", locNameOrCategory), () => {
                    protocol.ConfirmPurchase();
                }, protocol.CancelPurchase);
            }
            else {
                protocol.CancelPurchase();
            }
        }

        /// <summary>
        /// Sport-resource variant. After the coins are bought, it retries the purchase through the
        /// shop. On success it enables skipping on the view item and opens the item-info window,
        /// using the item id as the resource type. Non-coin costs do nothing here, and no cancel
        /// action is passed.
        /// </summary>
        protected void BuyWithBucksInsteadOfCoins(SportResourcesShopItemViewModel viewItem, SportResourceShopItem item) {
            if (item.Cost.type == Cost.CostType.CoinsOnly) {
                var costNeedsCoins = new Cost {
                    type = Cost.CostType.CoinsOnly,
                    value = item.Cost.value - UltimateShop.playerProfile.coins
                };

                BuyCoinsForBucks(costNeedsCoins, new MoneyInfo(item.Category, "BuyWithBucks"), () => {
                    var successTransaction = UltimateShop.TryBuy(item);
                    if (successTransaction) {
                        viewItem.ForceShowSkip = false;
                        viewItem.SkipAvailable = true;
                        WindowWithOptionsRequestSignal.Dispatch(WindowTypes.ItemInfo, new ShopWindowOptions {
                                ShowResource = (PlayerProfile.ResourceType)item.Id
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Opens the confirm popup for turning bucks into coins and assigns its three callbacks,
        /// replacing any that were set earlier. Nothing is spent until the player confirms.
        /// </summary>
        protected void BuyCoinsForBucks(Cost cost, MoneyInfo info, System.Action onSuccess, System.Action onCancel = null) {
            var guiRoot = UnityEngine.Object.FindObjectOfType<GUIRoot>();

            ConfirmWithBucks confirmWithBucks = guiRoot.confirmWithBucks;
            var logicFacade = UltimateShop;

            // The bucks price comes from Cost.CoinsToFitBucks, applied to the number of coins
            // still needed.
            var bucksPrice = new Cost {
                type = Cost.CostType.BucksOnly,
                value = Cost.CoinsToFitBucks(cost.value)
            };

            confirmWithBucks.OnNeedResources2(cost, bucksPrice.value, false, true);
            // Going to the bank counts as cancelling this purchase, so onCancel runs after the
            // coin bank window is requested.
            confirmWithBucks.OnOpenShop = () => {
                WindowWithOptionsRequestSignal.Dispatch(WindowTypes.ShopWindow, new BankWindowOptions {
                        Currency = CurrencyType.Coins
                });
                PersistentCore.instance.Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
                if (onCancel != null) {
                    onCancel();
                }
            };

            confirmWithBucks.OnConfirm = () => {
                // Coins are added only after the bucks are actually spent. If SpendMoney fails,
                // the cancel action runs instead.
                if (logicFacade.playerProfile.SpendMoney(bucksPrice, info)) {
                    logicFacade.playerProfile.AddCoins(cost.value, new MoneyInfo(info.itemType, "BuyWithBucks"));
                    onSuccess();
                } else {
                    if (onCancel != null) {
                        onCancel();
                    }
                }
            };
            confirmWithBucks.OnCancel = onCancel;
        }
    }
}
