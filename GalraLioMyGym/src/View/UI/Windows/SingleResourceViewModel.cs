/*
 * Adapts one Resource to the icon-and-amount row used in price lists. Icon comes from the resource
 * type, and Amount comes from the current formatter on each read. UpdateAmount swaps in a new
 * Resource with the same type, so the private setter raises the Icon, Amount and Resource change
 * events. Callback passes the current resource to an optional action when the bound control fires
 * it.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Logic.Storables;
using UnityEngine;
using UnityWeld.Binding;
// ReSharper disable ExplicitCallerInfoArgument

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SingleResourceViewModel : IconWithAmountViewModel, INotifyPropertyChanged
    {
        public IAmountFormatter<IResource> Formatter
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
                return Storable.GetIcon(Resource.Type);
            }
        }

        [Binding]
        public override string Amount
        {
            get
            {
                return Formatter.Format(Resource);
            }
        }

        private Action<Resource> _callbackAction;
        /// <summary>
        /// Optional handler for the bound Callback method; it receives the current resource when
        /// the control fires.
        /// </summary>
        public Action<Resource> CallbackAction
        {
            get
            {
                return _callbackAction;
            }
            set
            {
                if (Equals(_callbackAction, value)) return;
                _callbackAction = value;
                OnPropertyChanged(nameof(CallbackAction));
            }
        }

        private Resource _resource;

        public Resource Resource
        {
            get => _resource;
            private set
            {
                if (Equals(_resource, value)) return;
                _resource = value;
                OnPropertyChanged(nameof(Icon));
                OnPropertyChanged(nameof(Amount));
                OnPropertyChanged(nameof(Resource));
            }
        }

        /// <summary>
        /// A new Resource is built with the old type, so the change flows through the setter and
        /// the bound amount text refreshes.
        /// </summary>
        public void UpdateAmount(int amount)
        {
            Resource = new Resource(Resource.Type, amount);
        }

        [Binding]
        public void Callback()
        {
            CallbackAction?.Invoke(Resource);
        }

        /// <summary>
        /// A default formatter lets Amount work before ItemPriceViewModel or a caller assigns one.
        /// </summary>
        private IAmountFormatter<IResource> _formatter = new AmountFormatterSimple();
        

        public SingleResourceViewModel(Resource resource)
        {
            Resource = resource;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler eventHandler = this.PropertyChanged;
            if (eventHandler == null)
                return;
            eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
