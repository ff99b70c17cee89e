/*
 * Prepares the window that offers to buy the currencies and resources a player is short of for a
 * given price, paid for in bucks. When options are parsed, the shortfall is worked out against the
 * profile's available amounts and a bucks total is computed. Both are passed with the caller's
 * callback to the view model, which performs the purchase. The displayed list is either the full
 * price or only the shortfall. It can also be given formatters that read the storage and the
 * wallet.
 */
using System;
using System.Linq;
using GalraLio.MyGym.View.UI.UnlockWindow;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    public class BuyMissingResourcesWindow : Window<BuyMissingResourcesWindowViewModel, BuyMissingResourcesWindowOptions>
    {
        public override WindowType Type => new BuyMissingResources();

        protected override BuyMissingResourcesWindowOptions DefaultOptions => new BuyMissingResourcesWindowOptions();

        #region logic
        [Inject] public Logic.Storables.IStorage Storage { get; set; }
        [Inject] public Logic.Player.Wallet.IWallet Wallet { get; set; }
        [Inject] public Logic.PlayerProfile.IPlayerProfileManager ProfileManager { get; set; }
#endregion

        /// <summary>
        /// Colour set handed to both total formatters; it is only used when the options ask for
        /// formatting.
        /// </summary>
        [SerializeField] private ColorTriad _colors;

        /// <summary>
        /// The view model always receives the shortfall list as the items to grant, and a total
        /// computed from the full price; only the displayed list and its formatters differ between
        /// the two branches.
        /// </summary>
        protected override void ParseOptions(BuyMissingResourcesWindowOptions opts)
        {
            var missing = GetMissingItems(opts.ItemPrice, opts.UseFormatter);

            var showItems = opts.ShowHavingItems ? opts.ItemPrice : missing;

            if (opts.UseFormatter)
            {
                var showItemsViewModel = new Windows.ItemPriceViewModel(showItems,
                    new ResourcesTotalFormatter
                    {
                        LogicStorage = Storage,
                        Colors = _colors
                    },
                    new CurrencyTotalFormatter
                    {
                        Wallet = Wallet,
                        Colors=_colors
                    });

                ViewModel.InitWith(showItemsViewModel, missing, GetTotalPrice(opts.ItemPrice), opts.Callback);
            }
            else
            {
                var showItemsViewModel = new Windows.ItemPriceViewModel(showItems, null, null);
                ViewModel.InitWith(showItemsViewModel, missing, GetTotalPrice(opts.ItemPrice), opts.Callback);
            }
        }

        /// <summary>
        /// Compares each required entry with the available entry of the same type and adds one
        /// entry for every type that falls short. Types that are covered, or that have no available
        /// entry, are left out, and duplicate types add one entry per matching pair. Without the
        /// formatter the entry is the shortfall: 50 coins needed with 30 available gives 20 coins.
        /// With the formatter the full 50 is kept.
        /// </summary>
        Logic.Shop.Items.ItemPrice GetMissingItems(Logic.Shop.Items.ItemPrice itemPrice, bool useFormatter = false)
        {
            var available = ProfileManager.GetAvailableAmounts(itemPrice);

            var missingItems = new Logic.Shop.Items.ItemPrice();

            foreach (var c in available.Currencies)
            {
                foreach (var ic in itemPrice.Currencies)
                {
                    if (c.Type.Equals(ic.Type) && c.Amount < ic.Amount)
                    {
                        missingItems.Currencies.Add(useFormatter ? ic : (ic.Amount - c.Amount).Of(c.Type));
                    }
                }
            }

            foreach (var res in available.Resources)
            {
                foreach (var r in itemPrice.Resources)
                {
                    if (res.Type.Equals(r.Type) && res.Amount < r.Amount)
                    {
                        missingItems.Resources.Add(useFormatter ? r : new MyGym.Data.PlayerProfile.Resource(res.Type, r.Amount - res.Amount));
                    }
                }
            }

            return missingItems;
        }
        
        /// <summary>
        /// Sums the bucks cost of every shortfall, currencies first and then resources.
        /// </summary>
        int GetTotalPrice(Logic.Shop.Items.ItemPrice itemPrice)
        {
            var available = ProfileManager.GetAvailableAmounts(itemPrice);

            var price = 0;

            foreach (var c in itemPrice.Currencies)
            {
                foreach (var ac in available.Currencies)
                {
                    if (ac.Type.Equals(c.Type))
                    {
                        // Each currency shortfall is converted at its own exchange rate and
                        // truncated per entry, so needing 100 with 40 available at a rate of 0.5
                        // adds 30; a surplus adds nothing.
                        var aPrice = c.Amount - ac.Amount;
                        if (aPrice > 0)
                        {
                            price += (int)(aPrice * c.BucksExchangeRate);
                        }
                    }
                }
            }

            // Resource shortfalls are measured against the storage count rather than the profile's
            // available amounts. The per-unit price is truncated to an integer before multiplying,
            // so needing 10 with 4 stored at a price of 3 adds 18. Resources already covered
            // contribute nothing.
            price += (int)itemPrice.Resources
                .Select(res => new
                {
                    res,
                    selRes = res.Amount
                }).Select(a => new
                {
                    a,
                    resInStorage = Storage.GetResourcesCount(a.res.Type)
                }).Select(a => new
                {
                    a,
                    priceOn = a.a.selRes > a.resInStorage
                }).Where(a => a.priceOn)
                .Select(a =>
                    (int)MyGym.Data.CurrencyExchange.PriceInFitbucks(a.a.a.res.Type) * (a.a.a.selRes - a.a.resInStorage))
                .Sum();

            return price;
        }
    }
}
