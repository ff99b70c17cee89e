/*
 * Holds an icon and a count for one resource so the UI can bind to them. The icon is looked up
 * from the given storable type. Both values are set only by the constructor, because the setters
 * are private. Change notifications are raised when the values are set, but during construction no
 * handler can be subscribed yet.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using UnityWeld.Binding;
using GalraLio.MyGym.Logic.Storables;

namespace GalraLio.MyGym.View.UI.Windows.Offers
{
    [Binding]
    public sealed class ResourceItemViewModel : INotifyPropertyChanged
    {
        [Binding]
        public Sprite Icon
        {
            get => icon;
            private set
            {
                if (Equals(icon, value)) return;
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
                if (count == value) return;
                count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        public ResourceItemViewModel(StorableType storableType, int count)
        {
            // A null storable type leaves the icon empty instead of asking Storable for one.
            Icon = storableType != null ? Storable.GetIcon(storableType) : null;
            Count = count;
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private Sprite icon;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)] private int count;

        #region INotifyPropertyChanged impl

        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;
        
        /// <summary>
        /// Occurs when a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscribes without a lock by retrying a compare-and-swap until no other thread
            // changed the handler list in between.
            add { PropertyChangedEventHandler expected, current = propertyChanged; do { expected = current; PropertyChangedEventHandler updated = (PropertyChangedEventHandler) Delegate.Combine(expected, value); current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, expected); } while (current != expected); }
            remove { PropertyChangedEventHandler expected, current = propertyChanged; do { expected = current; PropertyChangedEventHandler updated = (PropertyChangedEventHandler) Delegate.Remove(expected, value); current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, updated, expected); } while (current != expected); }
        }

        /// <summary>
        /// Called when a property value has changed.
        /// </summary>
        /// <param name="propertyName">The property that changed.</param>
        public void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps the null check and the invocation on the same delegate, even if
            // a handler is removed concurrently.
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
