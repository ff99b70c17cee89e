/*
 * Bindable row for one rewarded resource, holding the icon looked up from its storable type and
 * the count given at construction. Both values are set only in the constructor, and each setter
 * raises PropertyChanged only on a change.
 */
using System.ComponentModel;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public sealed class ResourceItemViewModel : INotifyPropertyChanged
    {
        [Binding]
        public Sprite Icon
        {
            get => _icon;
            private set
            {
                if (Equals(_icon, value)) return;
                _icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        [Binding]
        public int Count
        {
            get => _count;
            private set
            {
                if (_count == value) return;
                _count = value;
                OnPropertyChanged(nameof(Count));
            }
        }

        private Sprite _icon;
        private int _count;

        public ResourceItemViewModel(StorableType storableType, int count)
        {
            // A null type gives a null icon instead of calling the lookup.
            Icon = storableType != null ? Storable.GetIcon(storableType) : null;
            Count = count;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler == null)
                return;
            eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
