/*
 * Adapts one ICurrency to the icon-and-amount row used in price lists. Icon is looked up from the
 * currency type and Amount comes from the current formatter, so both are recomputed on every read.
 * The setters raise change events for these derived properties so bound text refreshes.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;
using UnityWeld.Binding;
// ReSharper disable ExplicitCallerInfoArgument

namespace GalraLio.MyGym.View.UI.Windows
{
	[Binding]
	public class SingleCurrencyViewModel : IconWithAmountViewModel, INotifyPropertyChanged
	{
		private ICurrency _currency;

		/// <summary>
		/// Icon and Amount are computed from the currency, so changing it notifies both.
		/// </summary>
		private ICurrency Currency
		{
			get => _currency;
			set
			{
				if (Equals(_currency, value)) return;
				_currency = value;
				OnPropertyChanged(nameof(Icon));
				OnPropertyChanged(nameof(Amount));
				OnPropertyChanged(nameof(Currency));
			}
		}

		/// <summary>
		/// Changing the formatter changes only the amount text, so only Amount is re-notified.
		/// </summary>
		public IAmountFormatter<ICurrency> Formatter
		{
			get => _formatter;
			set
			{
				if (Equals(_formatter, value)) return;
				_formatter = value;
				OnPropertyChanged(nameof(Amount));
				OnPropertyChanged(nameof(Formatter));
			}
		}

		[Binding]
		public override Sprite Icon
		{
			get
			{
				return Icons.Currencies.IconByType(Currency.Type);
			}
		}

		[Binding]
		public override string Amount
		{
			get
			{
				return Formatter.Format(Currency);
			}
		}

		public SingleCurrencyViewModel(ICurrency currency)
		{
			Currency = currency;
		}

		/// <summary>
		/// A default formatter lets Amount work even if no caller assigns one.
		/// </summary>
		private IAmountFormatter<ICurrency> _formatter = new AmountFormatterSimple();

		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName) {
			PropertyChangedEventHandler eventHandler = this.PropertyChanged;
			if (eventHandler == null)
				return;
			eventHandler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
