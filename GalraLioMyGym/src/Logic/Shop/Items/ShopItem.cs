using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    /// <summary>
    /// Base for everything sold in the shop; subclasses fix the type and category, decide which
    /// lock, if any, blocks the purchase, and react to being bought.
    /// </summary>
    public abstract class ShopItem
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public int Id { get; protected set; }

        public virtual string Name { get; protected set; }

        public ItemPrice Price { get; protected set; }

        public abstract ShopItemType Type { get; }

        public abstract string Category { get; }

        /// <summary>
        /// False for items that cannot be bought again (see InteriorShopItem).
        /// </summary>
        public virtual bool AvailableToBuy => true;

        public abstract Lock GetLock();

        /// <summary>
        /// Called once the item has been paid for.
        /// </summary>
        public virtual void OnItemBought()
        {
        }
    }
}
