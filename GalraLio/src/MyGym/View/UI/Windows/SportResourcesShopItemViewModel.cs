/*
 * Data-bound view model for one sport-resource shop entry. Its setters store a value and raise a
 * property change only when the value actually differs, which lets bound UI refresh. Button
 * presses dispatch the injected buy or skip signal with this view model as the argument. After a
 * successful coin conversion, PurchaseCommand updates ForceShowSkip and SkipAvailable on it.
 * CheckForUpdate replaces a lock that no longer applies and copies the lock's skip price into
 * SkipPrice.
 */
namespace GalraLio.MyGym.View.UI.Windows {
    using GalraLio.MyGym.Core.Strange.Signals;
    using GalraLio.MyGym.Logic.Shop.Facade;
    using GalraLio.MyGym.Logic.Shop.Items;
    using GalraLio.MyGym.View.UI.Windows.Locks;
    using UnityEngine;
    using System;
    using UnityWeld.Binding;

    [Binding]
    public class SportResourcesShopItemViewModel : ShopItemViewModel {
        private TryToBuySportResourceSignal tryToBuySignal;
        private TryToSkipSportResourceSignal tryToSkipSignal;
        private LogicUltimateShop shop;
        private int inStorage;
        private Sprite icon;
        private bool forceShowSkip;
        private bool skipAvailable;
        private int skipPrice;
        private SportResourceShopItem data;

        /// <summary>
        /// The injected dependencies use the same change-notifying setter pattern as the bound
        /// properties, so injection itself raises change events.
        /// </summary>
        [Inject]
        public TryToBuySportResourceSignal TryToBuySignal {
            get { return tryToBuySignal; }
            set {
                if (object.Equals(tryToBuySignal, value))
                    return;
                this.tryToBuySignal = value;
                this.OnPropertyChanged("TryToBuySignal");
            }
        }

        [Inject]
        public TryToSkipSportResourceSignal TryToSkipSignal {
            get { return tryToSkipSignal; }
            set {
                if (object.Equals(tryToSkipSignal, value))
                    return;
                this.tryToSkipSignal = value;
                this.OnPropertyChanged("TryToSkipSignal");
            }
        }

        [Inject]
        public LogicUltimateShop Shop {
            get { return shop; }
            set {
                if (object.Equals(shop, value))
                    return;
                this.shop = value;
                this.OnPropertyChanged("Shop");
            }
        }

        [Binding]
        public int InStorage {
            get { return inStorage; }
            set {
                // Value-typed properties compare with ==, and reference-typed ones use
                // object.Equals. Assigning the same value again raises no event.
                if (inStorage == value)
                    return;
                this.inStorage = value;
                this.OnPropertyChanged("InStorage");
            }
        }

        [Binding]
        public Sprite Icon {
            get { return icon; }
            set {
                if (object.Equals(icon, value))
                    return;
                this.icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        [Binding]
        public bool ForceShowSkip {
            get { return forceShowSkip; }
            set {
                if (forceShowSkip == value)
                    return;
                this.forceShowSkip = value;
                this.OnPropertyChanged("ForceShowSkip");
            }
        }

        [Binding]
        public bool SkipAvailable {
            get { return skipAvailable; }
            set {
                if (skipAvailable == value)
                    return;
                this.skipAvailable = value;
                this.OnPropertyChanged("SkipAvailable");
            }
        }

        [Binding]
        public int SkipPrice {
            get { return skipPrice; }
            set {
                if (skipPrice == value)
                    return;
                this.skipPrice = value;
                this.OnPropertyChanged("SkipPrice");
            }
        }

        /// <summary>
        /// Not marked as a binding, so bound UI cannot use it directly, but it still raises a
        /// change event. CheckForUpdate reads it for the lock check.
        /// </summary>
        public SportResourceShopItem Data {
            get {
                return data;
            }
            set {
                if (object.Equals(data, value))
                    return;
                data = value;
                OnPropertyChanged("Data");
            }
        }

        [Binding]
        public void OnBuyClicked() {
            // Passes the whole view model, so the handler gets both the item data and the flags it
            // may change.
            this.TryToBuySignal.Dispatch(this);
        }

        [Binding]
        public void OnSkipClicked() {
            this.TryToSkipSignal.Dispatch(this);
        }

        public override void CheckForUpdate() {
            // When Lock.StillLocked reports false for this item and shop, the lock is replaced
            // with a NoLock. On every call, SkipPrice is then refreshed from whichever lock is
            // current.
            if (!Lock.StillLocked(this.Data, this.Shop)) {
                Lock = new NoLock();
            }

            this.SkipPrice = Lock.SkipPrice;
        }
    }
}
