/*
 * Extends the 3D shop item model with sport equipment data: the count in storage, whether more can
 * be placed, and whether the item can be bought. Buying hides the window and dispatches the
 * injected buy signal with the item data. The purchase itself is left to whatever handles that
 * signal.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{
    [Binding]
    public class SportEquipmentShopItemViewModel : ShopItem3DViewModel
    {
        [Inject]
        public TryToBuySportEquipSignal TryToBuySportEquipSignal
        {
            get { return _tryToBuySportEquipSignal; }
            set
            {
                if (Equals(_tryToBuySportEquipSignal, value))
                {
                    return;
                }

                _tryToBuySportEquipSignal = value;
                OnPropertyChanged("TryToBuySportEquipSignal");
            }
        }

        [Binding]
        public int InStorage
        {
            get { return _inStorage; }
            set
            {
                if (_inStorage == value)
                {
                    return;
                }

                _inStorage = value;
                OnPropertyChanged("InStorage");
            }
        }

        [Binding]
        public bool CanBeBought
        {
            // True only when the item is not locked and more can still be placed. It has no
            // backing field, so its notification comes from the CantPlaceMore setter.
            get { return !Lock.IsLocked && !CantPlaceMore; }
        }

        [Binding]
        public bool CantPlaceMore
        {
            get { return _cantPlaceMore; }
            set
            {
                if (_cantPlaceMore == value)
                {
                    return;
                }

                _cantPlaceMore = value;
                // CanBeBought is announced together with CantPlaceMore because its value is
                // derived from this field.
                OnPropertyChanged("CanBeBought");
                OnPropertyChanged("CantPlaceMore");
            }
        }

        public SportEquipShopItem Data
        {
            get { return _data; }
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
        /// The window is hidden first, and then the signal carries the current Data to its
        /// handlers.
        /// </summary>
        [Binding]
        public void OnBuyClicked()
        {
            HideWindow();
            TryToBuySportEquipSignal.Dispatch(Data);
        }

        TryToBuySportEquipSignal _tryToBuySportEquipSignal;
        int _inStorage;
        bool _cantPlaceMore;
        SportEquipShopItem _data;
    }
}
