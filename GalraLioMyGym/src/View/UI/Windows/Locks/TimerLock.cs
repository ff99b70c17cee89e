/*
 * Lock that blocks an item while a skippable timer runs, exposing its remaining time and skip
 * price for binding.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    using Logic.Common.SkipLogic;
    using Logic.Shop.Facade;
    using Logic.Shop.Items;
    using UnityWeld.Binding;

    public class TimerLock : Lock
    {
        public TimerLock(ISkippable skippable)
        {
            Skippable = skippable;
        }

        public override bool IsLockedByTime => true;

        /// <summary>
        /// A null anywhere along the cost chain gives a price of 0.
        /// </summary>
        public override int SkipPrice => Skippable.SkipCost?.FitBucks()?.Amount ?? 0;

        public ISkippable Skippable
        {
            get => skippable;
            private set
            {
                skippable = value;
                OnPropertyChanged("SkipPrice");
                OnPropertyChanged(nameof(TimeTillUnlock));
                OnPropertyChanged(nameof(Skippable));
            }
        }

        [Binding]
        public override string TimeTillUnlock => PrintHelper.GetTimeString(Skippable.TimeLeft);

        /// <summary>
        /// Items that are not sport resources count as unlocked; a sport resource stays locked only
        /// while the shop still has a timer for it.
        /// </summary>
        public override bool StillLocked(ShopItem item, ShoppingProvider shop)
        {
            var resourceItem = item as SportResourceShopItem;
            if (resourceItem == null)
            {
                return false;
            }
            return shop.GetTimerForItem(resourceItem) != null;
        }

        private ISkippable skippable;
    }
}
