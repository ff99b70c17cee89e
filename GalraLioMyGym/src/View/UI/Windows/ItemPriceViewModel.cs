/*
 * Builds a bindable price display from either a currency list alone or an ItemPrice holding
 * currencies and resources. Each entry becomes a row in Currencies through SingleCurrencyViewModel
 * or SingleResourceViewModel, with a formatter that defaults to AmountFormatterSimple. The first
 * currency also backs MainCurrencyIcon and MainAmount for a compact view. IsSingleCurrency tells
 * the view whether exactly one entry exists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class ItemPriceViewModel : INotifyPropertyChanged
    {
        [Binding] public ObservableList<IconWithAmountViewModel> Currencies { get; } = new ObservableList<IconWithAmountViewModel>();

        private IAmountFormatter<IResource> ResourceFormatter { get; }

        private IAmountFormatter<ICurrency> CurrencyFormatter { get; }

        private List<ICurrency> currencies { get; }

        private SingleCurrencyViewModel FirstCurrency { get; }

        /// <summary>
        /// The chained constructor adds the currency rows first, then this body appends the
        /// resource rows. IsSingleCurrency is then recomputed over both lists, so one currency plus
        /// one resource gives 1 + 1 = 2 and false.
        /// </summary>
        public ItemPriceViewModel(ItemPrice value, IAmountFormatter<IResource> resourceFormatter = null, IAmountFormatter<ICurrency> currencyFormatter = null)
            : this(value.Currencies, currencyFormatter)
        {
            ResourceFormatter = resourceFormatter ?? new AmountFormatterSimple();
            foreach (var item in value.Resources)
            {
                Currencies.Add(new SingleResourceViewModel(item){Formatter = ResourceFormatter});
            }
            IsSingleCurrency = value.Currencies.Count + value.Resources.Count == 1;
        }

        /// <summary>
        /// Builds a new instance on every read, so callers do not share one list.
        /// </summary>
        public static ItemPriceViewModel Default
        {
            get
            {
                return new ItemPriceViewModel(ItemPrice.Default);
            }
        }

        public ItemPriceViewModel(List<ICurrency> value, IAmountFormatter<ICurrency> currencyFormatter = null)
        {
            CurrencyFormatter = currencyFormatter ?? new AmountFormatterSimple();
            currencies = value;
            foreach (var item in currencies)
            {
                Currencies.Add(new SingleCurrencyViewModel(item){Formatter = CurrencyFormatter});
            }
            // Needs at least one currency, because currencies[0] is read even when the price is
            // made only of resources.
            FirstCurrency = new SingleCurrencyViewModel(currencies[0]){Formatter = CurrencyFormatter};
            IsSingleCurrency = value.Count == 1;
        }

        [Binding]
        public bool IsSingleCurrency
        {
            get => _isSingleCurrency;
            private set
            {
                if (_isSingleCurrency == value) return;
                _isSingleCurrency = value;
                OnPropertyChanged(nameof(IsSingleCurrency));
            }
        }

        [Binding]
        public UnityEngine.Sprite MainCurrencyIcon
        {
            get
            {
                // Reads only the first currency, whatever the number of entries.
                return FirstCurrency.Icon;
            }
        }

        [Binding]
        public string MainAmount
        {
            get
            {
                return FirstCurrency.Amount;
            }
        }

        private bool _isSingleCurrency;

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler == null)
                return;
            eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
