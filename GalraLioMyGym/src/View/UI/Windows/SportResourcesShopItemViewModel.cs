/*
 * Binding view model for a sport resource offered in the shop. It adds storage count, icon, skip
 * state and price, and the item data to the base shop item. Buy and skip clicks from the view
 * dispatch injected signals with this view model as payload. CheckForUpdate asks the current lock
 * whether it still holds for this item against the injected shopping provider, replaces it with a
 * NoLock when it does not, then copies the lock's skip price.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SportResourcesShopItemViewModel : ShopItemViewModel
    {
        #region Signals

        [Inject]
        public TryToBuySportResourceSignal TryToBuySignal
        {
            get => tryToBuySignal;
            set
            {
                if (Equals(tryToBuySignal, value)) return;
                tryToBuySignal = value;
                OnPropertyChanged(nameof(TryToBuySignal));
            }
        }
        private TryToBuySportResourceSignal tryToBuySignal;

        [Inject]
        public TryToSkipSportResourceSignal TryToSkipSignal
        {
            get => tryToSkipSignal;
            set
            {
                if (Equals(tryToSkipSignal, value)) return;
                tryToSkipSignal = value;
                OnPropertyChanged(nameof(TryToSkipSignal));
            }
        }
        private TryToSkipSportResourceSignal tryToSkipSignal;

        [Inject]
        public ShoppingProvider Shop
        {
            get => shop;
            set
            {
                if (Equals(shop, value)) return;
                shop = value;
                OnPropertyChanged(nameof(Shop));
            }
        }
        private ShoppingProvider shop;
        #endregion


        // ========================================================================================================================================

        #region Model values

        /// <summary>
        /// Amount in storage
        /// </summary>
        [Binding]
        public int InStorage
        {
            get => inStorage;
            set
            {
                if (inStorage == value) return;
                inStorage = value;
                OnPropertyChanged(nameof(InStorage));
            }
        }
        private int inStorage;


        [Binding]
        public Sprite Icon
        {
            get => icon;
            set
            {
                if (Equals(icon, value)) return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        private Sprite icon;


        [Binding]
        public bool ForceShowSkip
        {
            get => forceShowSkip;
            set
            {
                if (forceShowSkip == value) return;
                forceShowSkip = value;
                OnPropertyChanged(nameof(ForceShowSkip));
            }
        }
        private bool forceShowSkip;

        [Binding]
        public bool SkipAvailable
        {
            get => skipAvailable;
            set
            {
                if (skipAvailable == value) return;
                skipAvailable = value;
                OnPropertyChanged(nameof(SkipAvailable));
            }
        }
        private bool skipAvailable;

        #endregion

        [Binding]
        public int SkipPrice
        {
            get => skipPrice;
            set
            {
                if (skipPrice == value) return;
                skipPrice = value;
                OnPropertyChanged(nameof(SkipPrice));
            }
        }
        private int skipPrice;

        public SportResourceShopItem Data
        {
            get => data;
            set
            {
                if (Equals(data, value)) return;
                data = value;
                OnPropertyChanged(nameof(Data));
            }
        }
        private SportResourceShopItem data;

        [Binding]
        public void OnBuyClicked()
        {
            // Passes this view model itself, giving the handler its Data and its bound fields.
            TryToBuySignal.Dispatch(this);
        }

        [Binding]
        public void OnSkipClicked()
        {
            TryToSkipSignal.Dispatch(this);
        }

        public override void CheckForUpdate()
        {
            // The lock decides against the current Data and Shop. When it no longer holds, it is
            // swapped for a NoLock, and the Lock setter raises the IsLocked and Lock notices.
            if (!Lock.StillLocked(Data, Shop))
            {
                Lock = new NoLock();
            }
            // Read after the swap, so the skip price comes from whichever lock is now in place.
            // The SkipPrice notice fires only when the value differs.
            SkipPrice = Lock.SkipPrice;
        }
    }
}
