/*
 * Handles a wall or floor item chosen in the shop. An item already owned is restored through the
 * interior shop protocol with no payment. Otherwise a preview is started, and if it is accepted,
 * the GUI root's confirm window is filled with the item and its paint preview and given this
 * command's confirm and cancel handlers. The purchase is then completed or cancelled only when the
 * player answers that window, after Execute has returned.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyInteriorCommand : PurchaseCommand
    {
        [Inject]
        public InteriorShopItem Data { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        [Inject]
        public IShopPurchaseProtocol<InteriorShopItem> InteriorShop { get; set; }

        public override void Execute() {
            // Only interior items are accepted (floors and walls, both typed Floor); any other type
            // throws.
            if (Data.Type != ShopItemType.Floor) {
                throw new Exception(string.Format("{0} is not interior!", Data.Type));
            }
            else {
                if (Data.AlreadyBought) {
                    InteriorShop.RestoreOwnedItem(Data);
                }
                else if (InteriorShop.InitPreview(Data, null)) {
                    var guiRoot = UnityEngine.Object.FindObjectOfType<GUIRoot>();
                    guiRoot.confirmWnd.OnBuyWallFloorConfirm(Data);
                    // SetId picks the wall and floor sprites for Data.Id, so the confirm window
                    // previews the paint being bought.
                    guiRoot.confirmWnd.wallFloorHasPaint.SetId(Data.Id);
                    // Both handlers capture this command instance, so its injected Data and
                    // InteriorShop are still used after Execute has returned.
                    guiRoot.confirmWnd.OnConfirm = OnInteriorBuyConfirm;
                    guiRoot.confirmWnd.OnCancel = OnInteriorBuyCancel;
                }
            }
        }

        private void OnInteriorBuyConfirm() {
            var res = InteriorShop.ConfirmPurchase();
            if (!res) {
                // A false result hands the pending purchase to the base class's bucks fallback.
                // The window hide is requested only when ConfirmPurchase succeeds.
                BuyWithBucksInsteadOfCurrencies(InteriorShop);
            }
            else
                WindowHideRequest.Dispatch();
        }

        private void OnInteriorBuyCancel() {
            // The protocol's pending purchase is dropped before the window closes, so nothing
            // stays half-started.
            InteriorShop.CancelPurchase();
            var guiRoot = UnityEngine.Object.FindObjectOfType<GUIRoot>();
            guiRoot.confirmWnd.Hide();
        }
    }
}
