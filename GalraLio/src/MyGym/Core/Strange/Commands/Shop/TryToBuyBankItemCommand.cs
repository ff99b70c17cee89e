/*
 * Starts a real-money bank purchase for the injected BankShopItem, but only when the network
 * checker reports OK. An accepted preview is confirmed straight away and a window hide is
 * requested. A rejected preview shows a localized not-available message in the GUI root's confirm
 * window. Any other network status is forwarded unchanged through the ReportNetworkStatus signal,
 * and nothing is bought.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using strange.extensions.command.impl;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyBankItemCommand : Command
    {
        [Inject]
        public BankShopItem Data { get; set; }

        [Inject]
        public IShopPurchaseProtocol<InAppItem> BankShop { get; set; }

        [Inject]
        public ShoppingProvider shop { get; set; }

        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }

        [Inject]
        public INetworkStatusChecker NetworkStatusChecker { get; set; }

        [Inject]
        public ReportNetworkStatus ReportNetworkStatus { get; set; }

        public override void Execute() {
            var guiRoot = UnityEngine.Object.FindObjectOfType<GUIRoot>();

            var networkStatus = NetworkStatusChecker.CurrentStatus;

            if (networkStatus == GenericNetworkStatus.OK) {
                // With a null callback, the boolean returned by InitPreview alone decides the
                // path. When it is true, ConfirmPurchase follows at once, with no user prompt from
                // this command.
                if (BankShop.InitPreview(Data, null)) {
                    BankShop.ConfirmPurchase();
                    WindowHideRequest.Dispatch();
                }
                else {
                    guiRoot.confirmWnd.OnCustom(Loc.Get("inAppPurchaseNotAvailableHeader"), Loc.Get("inAppPurchaseNotAvailableMessage"), null, false);
                }
            }
            else {
                ReportNetworkStatus.Dispatch(networkStatus);
            }
        }
    }
}
