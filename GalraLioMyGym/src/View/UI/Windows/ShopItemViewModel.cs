/*
 * Base binding view model for a shop item: it holds the title, price, lock and new flag, and
 * reports each change through INotifyPropertyChanged so UnityWeld bindings refresh. Every setter
 * returns early on an equal value, so a no-op assignment raises no notice. Subclasses add their
 * own fields and override CheckForUpdate. The injected hide signal lets them close the window
 * through HideWindow.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class ShopItemViewModel : INotifyPropertyChanged
    {
        #region Infrastructure

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        #endregion

        #region Signals

        [Inject]
        public WindowHideRequest WindowHideRequest
        {
            get => windowHideRequest;
            set
            {
                if (Equals(windowHideRequest, value)) return;
                windowHideRequest = value;
                OnPropertyChanged(nameof(WindowHideRequest));
            }
        }
        private WindowHideRequest windowHideRequest;
        #endregion

        // ========================================================================================================================================

        #region Model values

        [Binding]
        public string Title
        {
            get => title;
            set
            {
                // Ordinal comparison, so titles that differ only by case still count as a change.
                if (string.Equals(title, value, StringComparison.Ordinal)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        private string title;

        [Binding]
        public ItemPriceViewModel ItemPrice
        {
            get => itemPrice;
            set
            {
                if (Equals(itemPrice, value)) return;
                itemPrice = value;
                OnPropertyChanged(nameof(ItemPrice));
            }
        }
        /// <summary>
        /// Starts with a default price view model, so bindings have a price to read before one is
        /// assigned.
        /// </summary>
        private ItemPriceViewModel itemPrice = ItemPriceViewModel.Default;

        [Binding]
        public Lock Lock
        {
            get => lock_;
            set
            {
                if (Equals(lock_, value)) return;
                lock_ = value;
                // IsLocked is read from the Lock, so it is announced whenever the Lock object is
                // replaced. A change inside the same Lock object raises no notice.
                OnPropertyChanged(nameof(IsLocked));
                OnPropertyChanged(nameof(Lock));
            }
        }
        /// <summary>
        /// IsLocked dereferences Lock without a null check, so a lock object is present from
        /// construction.
        /// </summary>
        private Lock lock_ = new NoLock();


        [Binding]
        public bool IsLocked => Lock.IsLocked;


        [Binding]
        public bool IsNew
        {
            get => isNew;
            set
            {
                if (isNew == value) return;
                isNew = value;
                OnPropertyChanged(nameof(IsNew));
            }
        }
        private bool isNew;

        #endregion

        public ItemPrice Price
        {
            set
            {
                // Write-only: wraps the model price in a new view model, which goes through the
                // ItemPrice setter and raises its notice.
                ItemPrice = new ItemPriceViewModel(value);
            }
        }

        public virtual void CheckForUpdate()
        {

        }

        protected void HideWindow()
        {
            WindowHideRequest.Dispatch();
        }
    }
}
