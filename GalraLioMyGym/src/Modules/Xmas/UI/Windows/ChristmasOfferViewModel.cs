/*
 * Bindable view models for a Christmas special offer. The parent model exposes the localized price
 * and one item model per Xmas currency in the offer's first content entry. Each item holds the
 * icon for its currency type and its count. Every setter raises PropertyChanged only when the
 * value actually differs, so UnityWeld bindings refresh only on real changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Offers;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Modules.Xmas.UI.Windows
{
    [Binding]
    public sealed class ChristmasOfferViewModel : BaseOfferViewModel
    {
        [Binding]
        public string Price
        {
            get => price;
            private set
            {
                if (string.Equals(price, value, StringComparison.Ordinal))
                    return;
                price = value;
                OnPropertyChanged(nameof(Price));
            }
        }
        
        [Binding]
        public ObservableList<ChristmasOfferItemViewModel> ItemViewModels
        {
            get => itemViewModels;
            private set
            {
                // Equals compares the list references, so replacing the list with the same
                // instance raises no notification.
                if (Equals(itemViewModels, value))
                    return;
                itemViewModels = value;
                OnPropertyChanged(nameof(ItemViewModels));
            }
        }

        private string price = string.Empty;
        private ObservableList<ChristmasOfferItemViewModel> itemViewModels = new ObservableList<ChristmasOfferItemViewModel>();

        protected override void Init(GalraLio.MyGym.Logic.SpecialOffers.SpecialOffer offer, OfferShopItem shopItem)
        {
            // Price is set before the content checks, so an offer with no contents or no Xmas
            // currencies still shows its price with an empty item list.
            Price = shopItem.LocalizedPriceString;

            // Only the first content entry is read; any further entries are ignored.
            var content = offer.Info.Contents.FirstOrDefault();
            var xmasCurrencies = content?.XmasCurrencies;
            if (xmasCurrencies is null)
                return;
            
            // Each key/value pair becomes one item. For example, a pair (Xmas18Candies, 5) yields
            // the candies icon with Count 5. Items are added to the existing list rather than
            // assigned, so the ItemViewModels setter is not involved.
            foreach (var currency in xmasCurrencies)
            {
                ItemViewModels.Add(new ChristmasOfferItemViewModel(currency.Key, currency.Value));
            }
        }
    }

    [Binding]
    public sealed class ChristmasOfferItemViewModel : INotifyPropertyChanged
    {
        private Sprite icon;
        private int count;

        [Binding]
        public Sprite Icon
        {
            get => icon;
            private set
            {
                // Sprites are compared with Equals, so assigning the same sprite again raises no
                // change.
                if (Equals(icon, value))
                    return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        
        [Binding]
        public int Count
        {
            get => count;
            private set
            {
                if (count == value)
                    return;
                count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        public ChristmasOfferItemViewModel(CurrencyType currencyType, int count)
        {
            // Both assignments go through the private setters, but no handler can be attached
            // during construction, so these changes reach no one.
            Icon = View.UI.Icons.Currencies.IconByType(currencyType);
            Count = count;
        }

        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate field, which keeps
        /// subscribers out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
