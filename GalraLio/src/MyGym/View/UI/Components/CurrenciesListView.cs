/*
 * Data-bound list of currency view models; Show rebuilds it from currency data, with one view
 * model per currency in input order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.ComponentModel;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Components
{
    [Binding]
    public class CurrenciesListView : MonoBehaviour, INotifyPropertyChanged
    {
        private ObservableList<CurrencyViewModel> _currencies = new ObservableList<CurrencyViewModel>();

        [Binding]
        public ObservableList<CurrencyViewModel> Currencies
        {
            get { return _currencies; }
            set
            {
                // A change notice is raised only when the new list differs, by object.Equals, from
                // the current one.
                if (object.Equals(_currencies, value)) return;
                _currencies = value;
                OnPropertyChanged("Currencies");
            }
        }

        public void Clear()
        {
            // Clear and Show change the same list instance rather than replacing it, so no
            // Currencies change notice fires; bound views rely on the list's own events.
            Currencies.Clear();
        }

        public void Show(List<Logic.Currencies.ICurrency> currencies)
        {
            Clear();

            foreach (var currency in currencies)
            {
                Currencies.Add(new CurrencyViewModel(currency));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy means a listener removed between the check and the call cannot cause
            // a null invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
