/*
 * Sells sport equipment tied to the sport club room. Its lock checks player level first, then
 * whether the club's expand level reaches the item's required upgrade level, naming the room from
 * the first config that shares that level. Count and CanPlaceMore ask the equipment manager about
 * placed equipment and free locked slots.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
	public class SportEquipShopItem : EstateShopItem
	{
		[Inject] public IRoomManager RoomManager { get; set; }

		[Inject] public IEquipmentManager EquipmentManager { get; set; }

		public override ShopItemType Type { get { return ShopItemType.SportEquipment; } }

		public override string Category { get { return "SportEquipment"; } }

		public int Count
		{
			// Counts placed equipment with this item's id that is not locked.
			get { return EquipmentManager.Equipments.Count(p => p.Value.estateType.id == Id && !p.Value.isLocked); }
		}

		public int RequiredUpgradeLevel { get; protected set; }

		public override Lock GetLock()
		{
			if(Price.Level > PlayerProfile.level)
			{
				return new LevelLock(Price.Level);
			}

			// RequiredUpgradeLevel 2 with ExpandLevel 1 needs an upgrade; 2 with 2 does not.
			bool needGymUpgrade = RequiredUpgradeLevel > RoomManager.Get<SportClubRoom>().ExpandLevel;
			if(needGymUpgrade)
			{
				int requiredExpandLevel = RequiredUpgradeLevel;
				SportEquipConfig[] equips = DataTables.instance.sportEquipment.Where(e => e.RequiredUpgradeLevel == requiredExpandLevel).ToArray();
				// If no config has that upgrade level, no expand lock is made and the method falls
				// through to NoLock.
				if(equips.Any())
				{
					return new GymExpandLock(Loc.Get(equips.First().RoomLocId));
				}
			}

			return new NoLock();
		}

		public bool CanPlaceMore()
		{
			// More can be placed only while the sport club still has an available locked static
			// slot for this id.
			return EquipmentManager.FindAvailableLockedStaticEquipment(RoomType.SportClub, Id) != null;
		}

		public static new SportEquipShopItem Prepare(SportEquipConfig tableItem)
		{
			return new SportEquipShopItem
			{
				Name = Loc.Get(tableItem.Name),
				Id = tableItem.Id,
				RequiredUpgradeLevel = tableItem.RequiredUpgradeLevel,
				Price = new ItemPrice(tableItem.PriceConfig),
				MeshPrefab = tableItem.Mesh,
				Estate = DataTables.instance.estateTypes[tableItem.Id]
			};
		}
	}
}
