/*
 * Holds the state of the buy-missing-resources window and carries out its three actions. The
 * window fills it through InitWith with the items to grant, the bucks total and a callback.
 * Confirming charges that total in FitBucks and, on success, grants every stored currency and
 * resource as a reward; a failed charge opens the bank instead. Each action reports back through
 * the callback, which receives true only after a successful charge.
 */
using System;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
    [Binding]
    public class BuyMissingResourcesWindowViewModel : WindowViewModel
    {
        /// <summary>
        /// Injected services use the same setter pattern as the bound properties, so assigning the
        /// same instance raises no change notification.
        /// </summary>
        [Inject]
        public IPlayerProfileManager PlayerProfile
        {
            get => playerProfile;
            set
            {
                if (Equals(playerProfile, value))
                    return;
                playerProfile = value;
                OnPropertyChanged("PlayerProfile");
            }
        }

        [Inject]
        public IAnalytics Analytics
        {
            get => analytics;
            set
            {
                if (Equals(analytics, value))
                    return;
                analytics = value;
                OnPropertyChanged("Analytics");
            }
        }

        [Inject]
        public IRewarder Rewarder
        {
            get => rewarder;
            set
            {
                if (Equals(rewarder, value))
                    return;
                rewarder = value;
                OnPropertyChanged("Rewarder");
            }
        }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest
        {
            private get => windowWithOptionsRequest;
            set
            {
                if (Equals(windowWithOptionsRequest, value))
                    return;
                windowWithOptionsRequest = value;
                OnPropertyChanged("WindowWithOptionsRequest");
            }
        }

        [Binding]
        public ItemPriceViewModel MissingItemsPriceView
        {
            get => missingItemsPriceView;
            set
            {
                if (Equals(missingItemsPriceView, value))
                    return;
                missingItemsPriceView = value;
                OnPropertyChanged("MissingItemsPriceView");
            }
        }

        /// <summary>
        /// Bucks amount charged on confirm; it is set by InitWith and notifies only when the value
        /// differs.
        /// </summary>
        [Binding]
        public int TotalPrice
        {
            get => totalPrice;
            set
            {
                if (totalPrice == value)
                    return;
                totalPrice = value;
                OnPropertyChanged("TotalPrice");
            }
        }

        #region logic
        private IPlayerProfileManager playerProfile = null;
        private IAnalytics analytics;
        private IRewarder rewarder;
        private WindowWithOptionsRequest windowWithOptionsRequest;
        #endregion

        private int totalPrice = 0;
        /// <summary>
        /// May be null; every invocation is null-conditional.
        /// </summary>
        private Action<bool> _callback;
        /// <summary>
        /// Items granted after a successful charge and used to pick the bank tab. They are read
        /// without a null check, so InitWith must run before ConfirmPurchase or OpenShop.
        /// </summary>
        private ItemPrice _buyItem;

        /// <summary>
        /// Replaces all purchase data, so calling it again for a new price overwrites the previous
        /// callback and items.
        /// </summary>
        public void InitWith(
            ItemPriceViewModel itemPrice,
            ItemPrice buyItem,
            int totalPrice,
            Action<bool> optsCallback)
        {
            _callback = optsCallback;
            _buyItem = buyItem;

            TotalPrice = totalPrice;

            MissingItemsPriceView = itemPrice;
        }

        [Binding]
        public void ConfirmPurchase()
        {
            // The whole total is charged as a single FitBucks price. SpendMoney's result decides
            // between granting the items and sending the player to the bank.
            var price = new ItemPrice(TotalPrice.Of(CurrencyType.FitBucks), 0);

            if (PlayerProfile.SpendMoney(price, new SpendingInfo("", "")))
            {
                foreach (var c in _buyItem.Currencies)
                {
                    // Each currency is granted as its own reward with no explosion or particle
                    // position, tagged as bought with bucks; resources follow the same way.
                    Rewarder.GiveReward(new RewardOptions
                    {
                        Reward = new CurrencyReward(c, new SpendingInfo("", "BuyWithBucks")),
                        Explosion = OptionalPosition.Empty,
                        Particles = OptionalPosition.Empty
                    });
                }

                foreach (var r in _buyItem.Resources)
                {
                    Rewarder.GiveReward(new RewardOptions
                    {
                        Reward = new ResourcesReward(r.Type, r.Amount, new SpendingInfo("", "BuyWithBucks")),
                        Explosion = OptionalPosition.Empty,
                        Particles = OptionalPosition.Empty
                    });
                }

                _callback?.Invoke(true);
            }
            else
            {
                // When the charge fails, the bank opens before the callback reports false.
                OpenShop();
                _callback?.Invoke(false);
            }
        }

        [Binding]
        public void OpenShop()
        {
            // Opens the bank on the Coins tab when the items are coins only, otherwise on the
            // FitBucks tab, and logs that it was opened from the popup.
            WindowWithOptionsRequest.Dispatch(new Bank(),
                new BankWindowOptions { Currency = _buyItem.IsCoinsOnly() ? CurrencyType.Coins : CurrencyType.FitBucks });
            Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");
        }

        [Binding]
        public void CancelPurchase()
        {
            _callback?.Invoke(false);
        }

        /// <summary>
        /// Starts at the default view model, so bindings have a value before InitWith runs.
        /// </summary>
        private ItemPriceViewModel missingItemsPriceView = ItemPriceViewModel.Default;
    }
}
