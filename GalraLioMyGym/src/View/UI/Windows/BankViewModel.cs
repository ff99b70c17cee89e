/*
 * Backs the bank window with a bindable list of bank item models built from the in-app shop's
 * packs of one currency, plus both wallet balances. A caller picks the currency through Show. Show
 * filters the packs, can swap the first one for a free pack, rebuilds Items, and then copies the
 * Coins and FitBucks balances from the wallet. Most setters raise a change notification only when
 * the value really changes; PlayerProfile raises one on every assignment. The network check is
 * separate: CheckAndReportNetworkState dispatches the status signal whenever the status is not OK.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;
using UnityWeld.Binding;
using strange.extensions.injector.api;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class BankViewModel : WindowViewModel
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile
        {
            get { return _playerProfile; }
            // Notifies on every assignment, even with the same instance, because Start depends on
            // re-assigning the same profile to re-publish its changes.
            set
            {
                _playerProfile = value; 
                OnPropertyChanged("PlayerProfile");
            }
        }

        [Inject]
        public IWallet Wallet
        {
            get { return _wallet; }
            set
            {
                if (Equals(_wallet, value))
                {
                    return;
                }

                _wallet = value;
                OnPropertyChanged("Wallet");
            }
        }

        [Inject]
        public ShoppingProvider Shop
        {
            get { return _shop; }
            set
            {
                if (Equals(_shop, value))
                {
                    return;
                }

                _shop = value;
                OnPropertyChanged("Shop");
            }
        }

        [Inject]
        public IInjectionBinder Binder
        {
            get { return _binder; }
            set
            {
                if (Equals(_binder, value))
                {
                    return;
                }

                _binder = value;
                OnPropertyChanged("Binder");
            }
        }

        [Inject]
        public ReportNetworkStatus ReportNetworkStatus
        {
            get { return _reportNetworkStatus; }
            set
            {
                if (Equals(_reportNetworkStatus, value))
                {
                    return;
                }

                _reportNetworkStatus = value;
                OnPropertyChanged("ReportNetworkStatus");
            }
        }

        [Binding]
        public string WindowTitle
        {
            // Read fresh on every binding query from the localization key, with nothing stored
            // here.
            get { return Loc.Get("bankHeader"); }
        }

        /// <summary>
        /// Rebuilt by each Show call, so it only ever holds the packs of the currency shown last.
        /// </summary>
        [Binding]
        public ObservableList<BankItemViewModel> Items { get; } = new ObservableList<BankItemViewModel>();

        [Binding]
        public int Coins
        {
            get { return _coins; }
            set
            {
                if (_coins == value)
                {
                    return;
                }

                _coins = value;
                OnPropertyChanged("Coins");
            }
        }

        [Binding]
        public int FitBucks
        {
            get { return _fitBucks; }
            set
            {
                if (_fitBucks == value)
                {
                    return;
                }

                _fitBucks = value;
                OnPropertyChanged("FitBucks");
            }
        }

        /// <summary>
        /// True after a Show call for coins, and false after a Show call for any other currency.
        /// </summary>
        [Binding]
        public bool IsCoinsBank
        {
            get { return _isCoinsBank; }
            set
            {
                if (_isCoinsBank == value)
                {
                    return;
                }

                _isCoinsBank = value;
                OnPropertyChanged("IsCoinsBank");
            }
        }

        [UsedImplicitly]
        protected override void Start()
        {
            base.Start();
            // Assigning the profile to itself makes this view model raise its own PlayerProfile
            // notification whenever the profile reports any property change. Bindings that go
            // through PlayerProfile then refresh.
            PlayerProfile.PropertyChanged += (s, a) =>
            {
                PlayerProfile = PlayerProfile;
            };
        }

        [Binding]
        public void ShowCoins()
        {
            Show(CurrencyType.Coins);
        }

        /// <summary>
        /// Copies both balances from the wallet; each setter stays silent when its balance has not
        /// changed.
        /// </summary>
        void RefreshCurrencies()
        {
            Coins = Wallet.GetAmountOf(CurrencyType.Coins);
            FitBucks = Wallet.GetAmountOf(CurrencyType.FitBucks);
        }

        [Binding]
        public void ShowBucks()
        {
            Show(CurrencyType.FitBucks);
        }

        /// <summary>
        /// With freeAmount 0 the filtered shop list is shown as it is. With freeAmount 50 for
        /// coins, the first matching pack is dropped and a free 50-coin item takes index 0, so the
        /// number of shown items stays the same. If no pack matches, RemoveAt(0) on the empty list
        /// throws.
        /// </summary>
        public void Show(CurrencyType currency, int freeAmount = 0)
        {
            IsCoinsBank = currency == CurrencyType.Coins;
            // Keeps, in the shop's order, only the packs of the requested currency that are
            // flagged as coins packs.
            var source = Shop.InAppShop.GetItems<BankShopItem>()
                .Where(item => item.Currency == currency && item.IsCoinsPack).ToList();
            if (freeAmount != 0)
            {
                source.RemoveAt(0);
                var freeCurrency = BankShopItem.CreateFreeItem(currency, freeAmount);
                // The free item is created here and not taken from the shop, so it has to be
                // injected before it joins the list.
                Binder.injector.Inject(freeCurrency);
                source.Insert(0, freeCurrency);
            }
            Show(source);
            RefreshCurrencies();
        }

        /// <summary>
        /// Returns true only when the status is OK. Otherwise it dispatches the status and returns
        /// false, and the caller decides how to react.
        /// </summary>
        public bool CheckAndReportNetworkState()
        {
            var status = NetworkStatusChecker.CurrentStatus;
            if (status != GenericNetworkStatus.OK)
            {
                ReportNetworkStatus.Dispatch(status);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears Items and then adds one injected model per pack, in the order given.
        /// </summary>
        void Show(IEnumerable<BankShopItem> items)
        {
            Items.Clear();

            foreach (var item in items)
            {
                // Only the first entry of Currencies and of OldCurrencies is compared. The pack
                // counts as a one-time offer when their amounts differ, and the old amount is
                // shown with group separators, for example 12000 as "12,000" in an English
                // culture.
                var realCurrency = item.Currencies.First();
                var oldRealCurrency = item.OldCurrencies.First();
                // When the product has no metadata, the localized "Collect" text takes the place
                // of a store price.
                var priceReal = item.ProductInfo.metaData?.localizedPriceString ?? Loc.Get("Collect");


                var itemModel = new BankItemViewModel()
                {
                    Value = item.Currencies,
                    Icon = item.Icon,
                    Percent = item.Percent,
                    PriceReal = priceReal,
                    Badge = item.Badge,
                    Data = item,
                    IsFree = item.IsFree,
                    HasSoftPrice = item.HasSoftPrice,
                    Price = item.HasSoftPrice ? new ItemPriceViewModel(item.Price) : new ItemPriceViewModel(new ItemPrice(CurrencyExt.Of<Coins>(1), 0)),
                    IsOneTimeOffer = oldRealCurrency.Amount != realCurrency.Amount,
                    OldCostValue = oldRealCurrency.Amount.ToString("N0")
                };

                // The model is injected before it is added to Items, so bound views see it with
                // its dependencies already set.
                Binder.injector.Inject(itemModel);
                Items.Add(itemModel);
            }
        }


        ILogicPlayerProfile _playerProfile;
        IWallet _wallet;
        ShoppingProvider _shop;
        IInjectionBinder _binder;
        ReportNetworkStatus _reportNetworkStatus;
        int _coins;
        int _fitBucks;
        bool _isCoinsBank;
    }
}
