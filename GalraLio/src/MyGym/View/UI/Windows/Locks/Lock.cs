/*
 * Base of the shop lock objects whose properties a UI reads through UnityWeld bindings. By default
 * a lock reports itself as locked but gives no specific reason, with empty texts and zero numbers.
 * Each subclass overrides the reason flag and the value it carries. Property change notification
 * lets subclasses tell bindings to re-read values.
 */
using System.ComponentModel;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Locks
{
    [Binding]
    public abstract class Lock : INotifyPropertyChanged
    {
        [Binding]
        public virtual bool IsLocked { get { return true; } }

        [Binding]
        public virtual bool IsLockedByLevel { get { return false; } }
        [Binding]
        public virtual bool IsLockedByGymExpand { get { return false; } }
        [Binding]
        public virtual bool IsLockedByGymSize { get { return false; } }
        [Binding]
        public virtual bool IsLockedByTime { get { return false; } }

        [Binding]
        public virtual string RoomNeeded { get { return string.Empty; } }
        [Binding]
        public virtual string TimeTillUnlock { get { return string.Empty; } }

        [Binding]
        public virtual int LevelNeeded { get { return 0; } }
        [Binding]
        public virtual int GymSizeNeeded { get { return 0; } }
        [Binding]
        public virtual int SkipPrice { get { return 0; } }

        /// <summary>
        /// By default the lock stays in place; TimerLock overrides this to re-check its state
        /// against the shop.
        /// </summary>
        public virtual bool StillLocked(ShopItem item, LogicUltimateShop shop)
        {
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
