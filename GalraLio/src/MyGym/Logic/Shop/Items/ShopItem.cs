/*
 * Abstract base for shop items: it holds an id, name and cost that only subclasses can set, and
 * requires each subclass to report its type, category and lock. PlayerProfile is injected for
 * subclass use.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI.Windows.Locks;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public abstract class ShopItem
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        /// <summary>
        /// The setter is protected, so only subclasses can assign the id.
        /// </summary>
        public int Id
        {
            get;
            protected set;
        }

        public string Name
        {
            get;
            protected set;
        }

        public Cost Cost
        {
            get;
            protected set;
        }

        public abstract ShopItemType Type
        {
            get;
        }

        public abstract string Category
        {
            get;
        }

        public abstract Lock GetLock();
    }
}
