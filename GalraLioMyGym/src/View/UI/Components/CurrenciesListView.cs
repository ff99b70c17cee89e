/*
 * Exposes a bindable list of currency view models for a UnityWeld data-bound UI. Show clears the
 * list and fills it with one CurrencyViewModel per given currency, in input order. Clear and Show
 * change the same ObservableList in place, so PropertyChanged for Currencies fires only when the
 * whole list is replaced through its setter.
 */
using System.Collections.Generic;
using System.ComponentModel;
using GalraLio.MyGym.Logic.Currencies;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Components
{
	[Binding]
	public class CurrenciesListView : MonoBehaviour, INotifyPropertyChanged
	{
		[System.NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add => _propertyChanged += value;
			remove => _propertyChanged -= value;
		}

		[Binding]
		public ObservableList<CurrencyViewModel> Currencies
		{
			get => _currencies;
			set
			{
				// Assigning the same list instance again raises no notification.
				if (Equals(_currencies, value))
					return;
				_currencies = value;
				OnPropertyChanged(nameof(Currencies));
			}
		}
		
		private ObservableList<CurrencyViewModel> _currencies = new ObservableList<CurrencyViewModel>();

		public void Clear()
		{
			Currencies.Clear();
		}
		
		public void Show(List<ICurrency> currencies)
		{
			// Show replaces the contents rather than appending; the clear happens before the loop,
			// so a null argument throws after the list is already empty.
			Clear();
			foreach (var currency in currencies)
			{
				Currencies.Add(new CurrencyViewModel(currency));    
			}
		}

		public virtual void OnPropertyChanged(string propertyName)
		{
			_propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
