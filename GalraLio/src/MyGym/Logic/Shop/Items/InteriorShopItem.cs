using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class InteriorShopItem : ShopItem
    {
        public override ShopItemType Type { get { return ShopItemType.Interior; } }
        public override string Category { get { return "Paints"; } }

        public override Lock GetLock()
        {
            // Locked only while the item's required level exceeds the player's level, so reaching
            // exactly that level unlocks it; the Lock return type types the conditional.
            return Cost.level > PlayerProfile.level ? new LevelLock(Cost.level) : new NoLock();
        }

        /// <summary>
        /// Builds an item from a table row with a localized name.
        /// </summary>
        public static InteriorShopItem Prepare(InteriorShopTableData row)
        {
            return new InteriorShopItem
            {
                Name = Loc.Get(row.name),
                Id = row.id,
                Cost = new Cost(row.price_type, row.price, row.level)
            };
        }
    }
}
