/*
 * Exposes one decor shop entry to the UI binding layer. It holds the injected buy signal, a likes
 * count and the shop item. Each setter stores the value and raises a change notification only when
 * the new value differs. The bound buy action hides the window, dispatches the held item on the
 * signal and writes a log line.
 */
using System.Diagnostics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows
{

	[Binding]
	public class DecorShopItemViewModel : ShopItem3DViewModel
	{
		#region Injectable Properties
		[Inject]
		public TryToBuyDecorOrEquipSignal TryToBuyDecorOrEquipSignal
		{
			[DebuggerStepThrough]
			get { return _tryToBuyDecorOrEquipSignal; }

			set
			{
				// The static Equals treats two nulls as equal and otherwise defers to the instance
				// Equals, so assigning the same signal again raises nothing.
				if (Equals(_tryToBuyDecorOrEquipSignal, value)) return;
				_tryToBuyDecorOrEquipSignal = value;
				OnPropertyChanged("TryToBuyDecorOrEquipSignal");
			}
		}
		#endregion

		[Binding]
		public int Likes
		{
			[DebuggerStepThrough]
			get { return _likes; }

			set
			{
				if (_likes == value) return;
				_likes = value;
				OnPropertyChanged("Likes");
			}
		}

		public DecorShopItem Data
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
			TryToBuyDecorOrEquipSignal.Dispatch(Data);
			UnityEngine.Debug.Log("Decor buy clicked");
		}
		#region Fields
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TryToBuyDecorOrEquipSignal _tryToBuyDecorOrEquipSignal;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int _likes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DecorShopItem _data;
		#endregion
	}
}
