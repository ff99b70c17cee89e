/*
 * Shop entry for sport equipment. Prepare builds one from a SportEquipData table row, and GetLock
 * decides whether it may be bought. The lock check first compares the item's level cost with the
 * player level. It then compares the item's required upgrade level with the expansion stage of the
 * sport club room, read through the injected room manager. Count and CanPlaceMore query the
 * injected equipment manager, so both injected properties must be set before these members run.
 */
using System.Linq;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Extensions;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Core.Util;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Estate;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Presentation.Estate;
using GalraLio.MyGym.Presentation.Helpers;
using GalraLio.MyGym.Presentation.OpenWorld;
using GalraLio.MyGym.Presentation.OpenWorld.Character.Universal.Actions.Contexts;
using GalraLio.MyGym.Presentation.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.Locks;

namespace GalraLio.MyGym.Logic.Shop.Items
{
    public class SportEquipShopItem : EstateShopItem 
    {
        [Inject]
        public IRoomManager RoomManager { get; set; }

        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        public override ShopItemType Type
        {
            get
            {
                return ShopItemType.SportEquip;
            }
        }

        public override string Category
        {
            get
            {
                return "SportEquipment";
            }
        }

        public int Count
        {
            get
            {
                // Counts only placed equipment whose estate type id matches this item's id and
                // that is not locked.
                return EquipmentManager.equipment.Count(p => p.Value.estateType.id == Id && !p.Value.isLocked);
            }
        }

        public int RequiredUpgradeLevel { get; protected set; }

        public override Lock GetLock()
        {
            if (Cost.level > PlayerProfile.level)
            {
                return new LevelLock(Cost.level);
            }

            // Needs a stage strictly above the current one. RequiredUpgradeLevel 2 against stage 1
            // sets needUpgrade; against stage 2 it does not.
            var needUpgrade = RequiredUpgradeLevel > RoomManager.GetRoomExpandStage(RoomManager.GetRoomNameOfType(RoomType.SportClub));
            if (needUpgrade)
            {
                var requiredExpandLevel = RequiredUpgradeLevel;
                var sportEquipData =
                    DataTables.instance.sportEquipment.Where(e => e.requiredUpgradeLevel == requiredExpandLevel)
                        .ToArray();
                // The room name comes from the first sport equipment row sharing this required
                // upgrade level. If no row matches, the method falls through to NoLock even though
                // needUpgrade is true.
                if (sportEquipData.Any())
                {
                    return new GymExpandLock(Loc.Get(sportEquipData.First().sportEquipRoomLocId));
                }
            }
            return new NoLock();
        }

        public bool CanPlaceMore()
        {
            var store = RoomManager.GetRoomNameOfType(RoomType.SportClub);
            // Placing more requires an existing locked static equipment entry of this id in the
            // sport club; null means none is available.
            var item = EquipmentManager.FindAvailableLockedStaticEquipment(store, Id);
            return item != null;
        }

        public static SportEquipShopItem Prepare(SportEquipData tableItem)
        {
                        SportEquipShopItem shopItem = new SportEquipShopItem();
			shopItem.Name = Loc.Get(tableItem.name);
			shopItem.Id = tableItem.id;
			shopItem.RequiredUpgradeLevel = tableItem.requiredUpgradeLevel;
			shopItem.Cost = tableItem.cost;
			shopItem.MeshPrefab = tableItem.meshPrefab;
			// Estate is looked up by the same id in the estate types table, so the row's id must
			// also be a key there.
			shopItem.Estate = DataTables.instance.estateTypes [tableItem.id];
			return shopItem;
        }
    }
}
