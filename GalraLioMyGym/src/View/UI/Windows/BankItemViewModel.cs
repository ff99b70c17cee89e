/*
 * Exposes one bank offer as bindable state for a UnityWeld-bound shop entry and sends a purchase
 * signal when it is clicked. Plain properties such as Value, Badge, Percent and IsOneTimeOffer are
 * the inputs. The read-only bindable properties are computed from them on each read, so each
 * input's setter also raises change events for the properties that depend on it. Every setter
 * compares the new value with the current one first, and raises nothing when they are equal.
 * OnClick dispatches the injected TryToBuyInAppItem signal with Data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;
using UnityWeld.Binding;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Logic.Configs;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class BankItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Signal used by OnClick to start buying Data; it is set by injection, so it is null until
        /// injection has run.
        /// </summary>
        [Inject]
        public TryToBuyInAppItem TryToBuyInAppItem
        {
            get;
            set;
        }
        /// <summary>
        /// Formats the first currency's amount with "N0", which adds group separators and no
        /// decimals, so 12500 becomes "12,500" under an English culture. Value must be a non-empty
        /// list before this is read.
        /// </summary>
        [Binding]
        public string CostValue
        {
            get
            {
                return string.Format("{0:N0}", Value.First().Amount);
            }
        }
        /// <summary>
        /// Sprite for the type of the first currency in Value; like CostValue, it needs a non-empty
        /// Value.
        /// </summary>
        [Binding]
        public Sprite CostIcon
        {
            get
            {
                return Icons.Currencies.IconByType(Value.First().Type);
            }
        }
        /// <summary>
        /// The equality guard means that assigning the same sprite again raises no notification.
        /// </summary>
        [Binding]
        public Sprite Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                if (Equals(_icon, value))
                {
                    return;
                }

                _icon = value;
                OnPropertyChanged("Icon");
            }
        }
        [Binding]
        public string PriceReal
        {
            get
            {
                return _priceReal;
            }

            set
            {
                if (string.Equals(_priceReal, value))
                {
                    return;
                }

                _priceReal = value;
                OnPropertyChanged("PriceReal");
            }
        }
        /// <summary>
        /// Computed from Badge, which is why the Badge setter raises a change for this property.
        /// </summary>
        [Binding]
        public bool IsBestValue
        {
            get
            {
                return Badge == BankBadgeType.Best;
            }
        }
        /// <summary>
        /// True only when there is a positive bonus percent and the item is not a one-time offer;
        /// for example, Percent 20 with IsOneTimeOffer false gives true. Both inputs raise this
        /// name when they change.
        /// </summary>
        [Binding]
        public bool IsExtraPercent
        {
            get
            {
                return Percent > 0 && !IsOneTimeOffer;
            }
        }
        /// <summary>
        /// Produces the percent, a percent sign, a space and the localized "idMore" text; Percent
        /// 20 gives "20% " followed by that text.
        /// </summary>
        [Binding]
        public string ExtraPercent
        {
            get
            {
                return string.Format("{0}% {1}", Percent, Loc.Get("idMore"));
            }
        }
        [Binding]
        public bool IsPopular
        {
            get
            {
                return Badge == BankBadgeType.Popular;
            }
        }
        /// <summary>
        /// Input for CostValue, CostIcon and PriceColor, so its setter raises change events for all
        /// three. List equality here is by reference, so changing the same list in place raises
        /// nothing; the bound views update only when a new list is assigned.
        /// </summary>
        public List<ICurrency> Value
        {
            get
            {
                return _value;
            }

            set
            {
                if (Equals(_value, value))
                {
                    return;
                }

                _value = value;
                OnPropertyChanged("CostValue");
                OnPropertyChanged("CostIcon");
                OnPropertyChanged("PriceColor");
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Drives IsBestValue and IsPopular.
        /// </summary>
        public BankBadgeType Badge
        {
            get
            {
                return _badge;
            }

            set
            {
                if (_badge == value)
                {
                    return;
                }

                _badge = value;
                OnPropertyChanged("IsBestValue");
                OnPropertyChanged("IsPopular");
                OnPropertyChanged("Badge");
            }
        }

        /// <summary>
        /// The shop item passed to TryToBuyInAppItem when the entry is clicked.
        /// </summary>
        public BankShopItem Data
        {
            get
            {
                return _data;
            }

            set
            {
                if (Equals(_data, value))
                {
                    return;
                }

                _data = value;
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Drives IsExtraPercent and ExtraPercent.
        /// </summary>
        public int Percent
        {
            get
            {
                return _percent;
            }

            set
            {
                if (_percent == value)
                {
                    return;
                }

                _percent = value;
                OnPropertyChanged("IsExtraPercent");
                OnPropertyChanged("ExtraPercent");
                OnPropertyChanged("Percent");
            }
        }
        public bool IsFree
        {
            get
            {
                return _isFree;
            }

            set
            {
                if (_isFree == value)
                {
                    return;
                }

                _isFree = value;
                OnPropertyChanged("IsFree");
            }
        }

        /// <summary>
        /// Picks the text color from the first currency's type. Coins gives RGB (255, 210, 0)/255,
        /// FitBucks gives (167, 229, 0)/255, and any other type falls back to the Coins color. All
        /// colors are fully opaque.
        /// </summary>
        [Binding]
        public Color PriceColor
        {
            get
            {
                return Value.First().Type == CurrencyType.Coins ? new Color(255f / 255f, 210f / 255f, 0, 1f) :
                Value.First().Type == CurrencyType.FitBucks ? new Color(167f / 255f, 229f / 255f, 0, 1f) :
                new Color(255f / 255f, 210f / 255f, 0, 1f);
            }
        }

        [Binding]
        public bool HasSoftPrice
        {
            get
            {
                return _hasSoftPrice;
            }

            set
            {
                if (_hasSoftPrice == value)
                {
                    return;
                }

                _hasSoftPrice = value;
                OnPropertyChanged("HasSoftPrice");
            }
        }
        [Binding]
        public ItemPriceViewModel Price
        {
            get
            {
                return _price;
            }

            set
            {
                if (Equals(_price, value))
                {
                    return;
                }

                _price = value;
                OnPropertyChanged("Price");
            }
        }
        /// <summary>
        /// Also raises IsExtraPercent, because a one-time offer hides the extra-percent badge.
        /// </summary>
        [Binding]
        public bool IsOneTimeOffer
        {
            get
            {
                return _isOneTimeOffer;
            }

            set
            {
                if (_isOneTimeOffer == value)
                {
                    return;
                }

                _isOneTimeOffer = value;
                OnPropertyChanged("IsExtraPercent");
                OnPropertyChanged("IsOneTimeOffer");
            }
        }
        [Binding]
        public string OldCostValue
        {
            get
            {
                return _oldCostValue;
            }

            set
            {
                if (string.Equals(_oldCostValue, value))
                {
                    return;
                }

                _oldCostValue = value;
                OnPropertyChanged("OldCostValue");
            }
        }

        /// <summary>
        /// Dispatches the purchase signal with Data and an empty completion callback, so this view
        /// model does nothing once the purchase finishes.
        /// </summary>
        [Binding]
        public void OnClick()
        {
            TryToBuyInAppItem.Dispatch(Data, () =>
            {
            });
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied into a local first, so that an unsubscribe between the null check
        /// and the call cannot leave it null. The names passed in must match the property names
        /// exactly for the bindings to refresh.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The backing fields are hidden from the debugger so that only the properties show up
        /// there.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private Sprite _icon;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _priceReal;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<ICurrency> _value;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private BankBadgeType _badge;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private BankShopItem _data;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _percent;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isFree;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _hasSoftPrice;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ItemPriceViewModel _price;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isOneTimeOffer;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _oldCostValue;
    }
}
