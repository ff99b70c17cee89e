/*
 * Bindable base for item locks. By default it reports locked with no reason flags, empty strings
 * and zero requirements, and each subclass overrides the flag and detail for its own reason.
 */
namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    using System;
    using System.ComponentModel;
    using Logic.Shop.Items;
    using Logic.Shop.Facade;
    using UnityWeld.Binding;

    [Binding]
    public abstract class Lock : INotifyPropertyChanged
    {
        [Binding] public virtual bool IsLocked => true;

        [Binding] public virtual bool IsLockedByLevel => false;

		[Binding] public virtual bool IsLockedByGymExpand => false;

		[Binding] public virtual bool IsLockedByGymSize => false;

        [Binding] public virtual bool IsLockedByTime => false;

		[Binding] public virtual string RoomNeeded => string.Empty;

        [Binding] public virtual string TimeTillUnlock => string.Empty;

		[Binding] public virtual int LevelNeeded => 0;

        [Binding] public virtual int GymSizeNeeded => 0;

        [Binding] public virtual int SkipPrice => 0;

        /// <summary>
        /// Rechecks the lock against an item and the shop; the base answers true, and among the
        /// locks here only TimerLock overrides it, so only TimerLock can report a release.
        /// </summary>
        public virtual bool StillLocked(ShopItem item, ShoppingProvider shop) => true;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;
    }
}
