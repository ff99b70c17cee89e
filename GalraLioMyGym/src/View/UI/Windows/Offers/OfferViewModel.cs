using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Logic.SpecialOffers;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    /// <summary>
    /// Generic offer view, used for every offer without a view of its own: the localized price,
    /// the currencies of the offer's shop item and one row per resource it grants.
    /// </summary>
    [Binding]
    public class OfferViewModel : BaseOfferViewModel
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
        public ItemPriceViewModel Currencies
        {
            get => currencies;
            private set
            {
                if (Equals(currencies, value))
                    return;
                currencies = value;
                OnPropertyChanged(nameof(Currencies));
            }
        }

        [Binding]
        public ObservableList<ResourceItemViewModel> ItemViewModels { get; } = new ObservableList<ResourceItemViewModel>();

        private string price = string.Empty;
        private ItemPriceViewModel currencies;

        /// <summary>An offer without a shop item leaves the bindings empty.</summary>
        protected override void Init(SpecialOffer offer, OfferShopItem shopItem)
        {
            if (shopItem == null)
                return;

            Price = shopItem.LocalizedPriceString;

            if (shopItem.Currencies != null && shopItem.Currencies.Count > 0)
                Currencies = new ItemPriceViewModel(shopItem.Currencies);

            ItemViewModels.Clear();
            if (shopItem.Resources != null)
            {
                foreach (var pair in shopItem.Resources)
                    ItemViewModels.Add(new ResourceItemViewModel(pair.Key, pair.Value));
            }
        }
    }
}
