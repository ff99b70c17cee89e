/*
 * Sells equipment and checks its lock in order: player level first, then the gym floor space
 * reported by the equipment manager, and otherwise no lock. Prepare reuses the shared equip/decor
 * setup and adds the trainer level requirement from the estate table.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class EquipShopItem : EstateShopItem
	{
		[Inject] public IEquipmentManager EquipmentManager { get; set; }

		public override ShopItemType Type { get { return ShopItemType.Equipment; } }

		public override string Category { get { return "Equipment"; } }

		public int TrainerLevel { get; protected set; }

		public static new EquipShopItem Prepare(EquipDecorShopConfig row)
		{
			EquipShopItem item = PrepareEquipDecor<EquipShopItem>(row);
			item.TrainerLevel = DataTables.instance.estateTypes[item.Id].trainerLevelRequirement;
			return item;
		}

		public override Lock GetLock()
		{
			if(Price.Level > PlayerProfile.level)
			{
				return new LevelLock(Price.Level);
			}

			int neededSize = NeededSize();
			if(neededSize > 0)
			{
				return new GymSizeLock(neededSize);
			}

			return new NoLock();
		}

		private int NeededSize()
		{
			// Size is required only for ids in the estate table that the manager says can't be
			// bought now; any other case returns 0, which means no size lock.
			if(DataTables.instance.estateTypes.TryGetValue(Id, out var estateType) &&
				!EquipmentManager.IsCanBuyThis(Id))
			{
				return EquipmentManager.SquareNeedForThis(Id);
			}
			else
			{
				return 0;
			}
		}
	}
}
