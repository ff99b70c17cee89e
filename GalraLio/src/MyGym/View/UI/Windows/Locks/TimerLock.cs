/*
 * Lock for items waiting on a timer. It reports the remaining time text and a skip price derived
 * from the timer's remaining seconds.
 */
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
	public class TimerLock : Lock
	{
		private TimerFloat timer;

		public TimerLock(TimerFloat timer)
		{
			Timer = timer;
		}

		public override bool IsLockedByTime
		{
			get
			{
				return true;
			}
		}

		public override int SkipPrice
		{
			get
			{
				// Remaining seconds are truncated before pricing, so 12.9 seconds is priced as 12.
				return DynamicPrice.GetSkipCost((int)Timer.secondsToFinish);
			}
		}

		public TimerFloat Timer
		{
			get { return timer; }
			// Each assignment notifies bindings that the skip price, remaining time text and timer
			// have changed.
			private set
			{
				timer = value;
				OnPropertyChanged("SkipPrice");
				OnPropertyChanged("TimeTillUnlock");
				OnPropertyChanged("Timer");
			}
		}

		[Binding]
		public override string TimeTillUnlock
		{
			get
			{
				return Timer.printHelper;
			}
		}


		public override bool StillLocked(ShopItem item, LogicUltimateShop shop)
		{
			// Re-reads the item's timer from the shop. Null means the lock is over; otherwise the
			// new timer is stored through the setter, which raises the change notifications.
			var timerFloat = shop.GetTimerForItem(item);
			if (timerFloat == null)
			{
				return false;
			}
			Timer = timerFloat;
			return true;
		}
	}
}
