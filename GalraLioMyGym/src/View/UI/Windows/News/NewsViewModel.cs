/*
 * Wraps one news entry for data-bound display and lets the player claim its currency rewards once.
 * FromEntry is the only place that fills the model. It picks the message for the current language,
 * builds the reward price view and keeps the entry, the rewarder and a collecting callback.
 * GetReward later uses those three in turn: it marks the entry as acquired, hands each currency to
 * the rewarder and reports each reward through the callback. Property setters raise
 * PropertyChanged only when the value actually differs, so bound views refresh only on real
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityWeld.Binding;
using GalraLio.MyGym.Core.Analytics.EventRouters;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    [Binding]
    public class NewsViewModel : INotifyPropertyChanged
    {
        [Binding]
        public string Message
        {
            get => message;
            set
            {
                if (String.Equals(message, value, StringComparison.Ordinal))
                    return;
                
                message = value;
                OnPropertyChanged(nameof(Message));
            }
        }
        /// <summary>
        /// Reads the underlying entry directly on every access and never raises its own change
        /// notification.
        /// </summary>
        [Binding]
        public bool HasCurrencyReward => entry.CurrenciesReward.Any();

        /// <summary>
        /// Starts as an empty list, so bindings never see null unless a caller assigns it.
        /// </summary>
        private ObservableList<IconWithAmountViewModel> currencies =
            new ObservableList<IconWithAmountViewModel>();
        [Binding]
        public ObservableList<IconWithAmountViewModel> Currencies
        {
            get => currencies;
            set
            {
                if (Equals(currencies, value))
                    return;
                
                currencies = value;
                OnPropertyChanged(nameof(Currencies));
            }
        }

        [Binding]
        public bool IsAcquired
        {
            get => isAcquired;
            set
            {
                if (isAcquired == value)
                    return;
                
                isAcquired = value;
                OnPropertyChanged(nameof(IsAcquired));
            }
        }
        [Binding]
        public Sprite NewsImage
        {
            get => newsImage;
            set
            {
                if (Equals(newsImage, value))
                    return;

                newsImage = value;
                OnPropertyChanged(nameof(NewsImage));
            }
        }
        [Binding]
        public ItemPriceViewModel CurrenciesRewards
        {
            get => currenciesRewards;
            set
            {
                if (Equals(currenciesRewards, value))
                    return;
                
                currenciesRewards = value;
                OnPropertyChanged(nameof(CurrenciesRewards));
            }
        }
        private IRewarder Rewarder
        {
            get => rewarder;
            set
            {
                if (Equals(rewarder, value))
                    return;
                rewarder = value;
                OnPropertyChanged(nameof(Rewarder));
            }
        }

        /// <summary>
        /// Once IsAcquired is true, later calls do nothing, so a reward cannot be paid twice
        /// through this model.
        /// </summary>
        [Binding]
        public void GetReward()
        {
            if (IsAcquired)
            {
                return;
            }

            // The entry is marked as acquired before any currency is handed out. A second call
            // therefore returns early even if giving a reward throws partway through the loop.
            MarkAsAcquired();
            
            if (HasCurrencyReward)
            {
                // One CurrencyReward is created per currency. The callback runs right after the
                // rewarder for that currency, so every granted currency is reported exactly once.
                foreach (ICurrency currency in entry.CurrenciesReward)
                {
                    var currencyReward = new CurrencyReward(currency, null, false);
                    Rewarder.GiveReward(currencyReward);
                    collectingCallback?.Invoke(currencyReward);
                }
            }
        }

        /// <summary>
        /// The message falls back in two steps. If no entry matches the current language id, the
        /// English entry is used, and Message stays null when neither exists. For example, with the
        /// current language set to German and only an English entry present, the English message is
        /// shown. Entries without currency rewards share ItemPriceViewModel.Default instead of
        /// getting a new price view.
        /// </summary>
        public static NewsViewModel FromEntry(NewsEntry news, IRewarder rewarder, Action<CurrencyReward> collectingCallback)
        {
            return new NewsViewModel
            {
                Message = news.Message
                              .Find(x => x.Language == Loc.instance.currentLanguageInfo.languageId)?.Message 
                          ?? news.Message.Find(x => x.Language == "English")?.Message,
                CurrenciesRewards = news.CurrenciesReward.Any()
                    ? new ItemPriceViewModel(news.CurrenciesReward, null)
                    : ItemPriceViewModel.Default,
                NewsImage = news.Picture,
                IsAcquired = news.IsAcquired,
                entry = news,
                Rewarder = rewarder,
                collectingCallback=collectingCallback,
            };
        }

        /// <summary>
        /// Updates both the persistent entry and the bound flag, so the view and the data agree
        /// after claiming.
        /// </summary>
        private void MarkAsAcquired()
        {
            entry.MarkAsAcquired();
            IsAcquired = true;
        }

        #region INotifyPropertyChanged impl

        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        
        /// <summary>
        /// Occurs when a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Adds the handler without a lock. It combines onto a snapshot and swaps it in only if
            // the field still holds that snapshot, and retries if another thread changed it in
            // between.
            add { PropertyChangedEventHandler expected, current = propertyChanged; do { expected = current; PropertyChangedEventHandler updated = (PropertyChangedEventHandler) Delegate.Combine(expected, value); current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, expected); } while (current != expected); }
            remove { PropertyChangedEventHandler expected, current = propertyChanged; do { expected = current; PropertyChangedEventHandler updated = (PropertyChangedEventHandler) Delegate.Remove(expected, value); current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, expected); } while (current != expected); }
        }

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The property that changed.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local first, so a concurrent unsubscribe cannot make it
            // null between the check and the call.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Autogenerated data

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private string message;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private bool isAcquired;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Sprite newsImage;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private ItemPriceViewModel currenciesRewards;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private IRewarder rewarder;
        private NewsEntry entry;
        private Action<CurrencyReward> collectingCallback;
        #endregion
    }

}
