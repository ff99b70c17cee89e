/*
 * Exposes one sport equipment shop entry to the UI binding layer. It holds a stored count, a
 * "can't place more" flag, and a purchase availability derived from the lock and that flag.
 * Setters store the value and notify only on a real change. The buy action hides the window, then
 * dispatches the held item on the injected signal.
 */
using System.Diagnostics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{

	[Binding]
	public class SportEquipmentShopItemViewModel : ShopItem3DViewModel
	{
		#region Injectable Properties
		[Inject]
		public TryToBuySportEquipSignal TryToBuySportEquipSignal
		{
			[DebuggerStepThrough]
			get { return _tryToBuySportEquipSignal; }

			set
			{
				if (Equals(_tryToBuySportEquipSignal, value)) return;
				_tryToBuySportEquipSignal = value;
				OnPropertyChanged("TryToBuySportEquipSignal");
			}
		}
		#endregion

		[Binding]
		public int InStorage
		{
            [DebuggerStepThrough]
			get { return _inStorage; }

			set
			{
				if (_inStorage == value) return;
				_inStorage = value;
				OnPropertyChanged("InStorage");
			}
		}

        [Binding]
        public bool CanBeBought
        {
            // Computed on each read, with no backing field. For example, an unlocked item with
            // room left gives true, while a locked item or CantPlaceMore set to true gives false.
            get { return !Lock.IsLocked && !CantPlaceMore; }
        }

        [Binding]
        public bool CantPlaceMore
        {
            get { return _cantPlaceMore; }
            set
            {
                if (_cantPlaceMore == value) return;
                _cantPlaceMore = value;
                // CanBeBought depends on this flag, so its change is announced here alongside the
                // flag's own.
                OnPropertyChanged("CanBeBought");
                OnPropertyChanged("CantPlaceMore");
            }
        }

        public SportEquipShopItem Data
		{
			[DebuggerStepThrough]
			get { return _data; }

			set
			{
				if (Equals(_data, value)) return;
				_data = value;
				OnPropertyChanged("Data");
			}
		}

		[Binding]
		public void OnBuyClicked()
		{
			HideWindow();
			TryToBuySportEquipSignal.Dispatch(Data);
		}
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TryToBuySportEquipSignal _tryToBuySportEquipSignal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _inStorage;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _cantPlaceMore;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SportEquipShopItem _data;
		#endregion
	}
}
