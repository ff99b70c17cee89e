/*
 * Buys a special offer either through an in-app purchase or by spending in-game currency. It
 * retains itself so it can stay alive while a purchase window is open. For an in-app offer it
 * marks the offer pending, dispatches the in-app purchase signal with the callback and releases at
 * once; otherwise AfterComplete spends the price, signals the successful transaction, marks the
 * offer purchased and invokes the callback, then releases.
 */
using System;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuySpecialOfferCommand : Command
    {
        private OfferShopItem _offerShopItem;

        [Inject] public SpecialOffer Offer { get; set; }
        [Inject] public Action Callback { get; set; }
        [Inject] public IStorage Storage { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public TryToBuyInAppItem TryToBuyInAppItem { get; set; }
        [Inject] public InAppTransactionSuccessful InAppTransactionSuccessful { get; set; }
        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject] public SaveRequested SaveRequested { get; set; }

        public override void Execute()
        {
            Retain();

            _offerShopItem = Offer.ShopItem;

            // Injects dependencies into the offer's shop item before it is handed to signals.
            injectionBinder.injector.Inject(_offerShopItem, false);

            if (Offer.IsIAP)
            {
                Offer.PendingIAP = true;

                TryToBuyInAppItem.Dispatch(_offerShopItem, Callback);
                Release();
            }
            else
            {
                // If the player cannot afford the price, a window for buying the missing resources
                // opens and AfterComplete runs from its callback, so the retained command waits
                // until then.
                if (!PlayerProfile.CanSpend(Offer.ItemPrice, false))
                {
                    WindowWithOptionsRequest.Dispatch(new BuyMissingResources(),
                        new BuyMissingResourcesWindowOptions
                        {
                            ItemPrice = Offer.ItemPrice,
                            Callback = AfterComplete,
                            ShowHavingItems = true,
                            UseFormatter = true
                        });
                }
                else
                {
                    AfterComplete(true);
                }
            }
        }

        private void AfterComplete(bool success)
        {
            if (success)
            {
                PlayerProfile.SpendMoney(Offer.ItemPrice,
                    new SpendingInfo("Offer", Offer.ShopItem.Name));

                InAppTransactionSuccessful.Dispatch(_offerShopItem);
                Offer.Purchase();
                Callback?.Invoke();
            }

            // Release runs on both success and failure, ending the retain begun in Execute.
            Release();
        }
    }
}
