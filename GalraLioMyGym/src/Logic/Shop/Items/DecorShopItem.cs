/*
 * Shop item for decor built from equip-decor config rows; it reports the Decor type and category,
 * exposes the estate's style, and locks only while the player's level is below the price level.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class DecorShopItem : EstateShopItem
	{
		public override ShopItemType Type { get { return ShopItemType.Decor; } }

		public override string Category { get { return "Decor"; } }

		public int Style { get { return Estate.style; } }
		
		/// <summary>
		/// Decor locks only by player level, with no gym-size check.
		/// </summary>
		public override Lock GetLock()
		{
			// A price level of 5 gives a LevelLock(5) at player level 3, and NoLock at level 5 or
			// higher.
			return Price.Level > PlayerProfile.level ?
					new LevelLock(Price.Level) :
					new NoLock();
		}

		public static DecorShopItem Prepare(EquipDecorShopConfig row)
		{
			return PrepareEquipDecor<DecorShopItem>(row);
		}
	}
}
