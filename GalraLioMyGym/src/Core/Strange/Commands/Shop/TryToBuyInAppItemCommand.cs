/*
 * Handles an attempt to get an in-app item through one of three branches chosen by the item. Free
 * items open the in-app window and report their first currency as gained. Soft-priced items are
 * paid from the player's money and open the window only when spending succeeds. Other items go
 * through the store protocol when the network reports OK. Callback is passed to whichever window
 * or dialog ends the flow, or invoked at once when the network is unavailable.
 */
using System;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;

namespace GalraLio.MyGym.Core.Strange.Commands.Shop
{
    public class TryToBuyInAppItemCommand : PurchaseCommand
    {
        [Inject]
        public InAppItem Item { get; set; }
        [Inject]
        public Action Callback { get; set; }
        [Inject]
        public IShopPurchaseProtocol<InAppItem> Protocol { get; set; }
        [Inject]
        public WindowHideRequest WindowHideRequest { get; set; }
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
        [Inject]
        public INetworkStatusChecker NetworkStatusChecker { get; set; }
        [Inject]
        public ReportNetworkStatus ReportNetworkStatus { get; set; }
        [Inject]
        public UserGainedSomething UserGainedSomething { get; set; }

        public override void Execute()
        {
            if (Item.IsFree)
            {
                WindowWithOptionsRequest.Dispatch(new InApp(), new InAppWindowOptions
                {
                    Item = Item,
                    OnCloseAction = Callback
                });

                // Only the first currency of a free item is reported as gained.
                var currency = Item.Currencies.First();
                var debitInfo = new SpendingInfo($"Tutorial bank reward", Item.InAppId);
                UserGainedSomething.Dispatch(currency.Type.ToString(), currency.Amount, debitInfo, false);
            }
            else if (Item.HasSoftPrice)
            {
                // If spending fails, neither the window nor Callback is triggered.
                if (PlayerProfile.SpendMoney(Item.Price, new SpendingInfo("InAppSoftPrice", Item.InAppId)))
                {
                    WindowWithOptionsRequest.Dispatch(new InApp(), new InAppWindowOptions
                    {
                        Item = Item,
                        OnCloseAction = Callback
                    });
                }
            }
            else
            {
                // The window root is looked up on each execution and used only when the preview
                // fails.
                var rootOfWindows = UnityEngine.Object.FindObjectOfType<GUIRoot>();
                var networkStatus = NetworkStatusChecker.CurrentStatus;

                if (networkStatus == GenericNetworkStatus.OK)
                {
                    if (Protocol.InitPreview(Item))
                    {
                        // The window opens without the item, and only after that is the store
                        // purchase confirmed.
                        WindowWithOptionsRequest.Dispatch(new InApp(), new InAppWindowOptions
                        {
                            OnCloseAction = Callback
                        });
                        Protocol.ConfirmPurchase();
                    }
                    else
                    {
                        // When the preview fails, a not-available dialog is shown, and both of its
                        // buttons end the flow by running Callback.
                        rootOfWindows.confirmWnd.OnCustom(Loc.Get("inAppPurchaseNotAvailableHeader"), Loc.Get("inAppPurchaseNotAvailableMessage"));
                        rootOfWindows.confirmWnd.OnCancel = Callback;
                        rootOfWindows.confirmWnd.OnConfirm = Callback;
                    }
                }
                else
                {
                    // Any status other than OK is reported, and Callback runs immediately without
                    // a purchase attempt.
                    ReportNetworkStatus.Dispatch(networkStatus);
                    Callback?.Invoke();
                }
            }
        }
    }
}
