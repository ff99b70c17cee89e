/*
 * Shows the level-up window for the injected level and fills its slots with what that level
 * brings. The command retains itself, shows the window, fills it, and releases itself when the
 * window's hide callback fires. Filling first counts every entry, sizes the window to that count,
 * and then writes each group into consecutive slots. Each Push method takes the running offset and
 * returns how many slots it used.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Assets;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.PlayerProfile;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
	public class ShowLevelUpWindowComand : Command
	{
		GUIRoot gui;

		[Inject]
		public int Level { get; set; }

		[Inject]
		public ILogicPlayerProfile PlayerProfile { get; set; }

		[Inject]
		public ShoppingProvider Shop { get; set; }

		public override void Execute()
		{
			Retain();
			gui = Object.FindObjectOfType<GUIRoot>();
			gui.levelUp.level = Level;
			gui.levelUp.Show();
			PrepareLevelUpWindow();
			// The hide callback is set after filling. OnLevelUpClosed clears it before releasing,
			// so a later hide does not call back into this finished command.
			gui.levelUp.OnHide_Callback = OnLevelUpClosed;
		}

		void OnLevelUpClosed()
		{
			gui.levelUp.OnHide_Callback = null;

			Release();
		}

		private void PrepareLevelUpWindow()
		{
			var unlocks = GetUnlockedEquipment();
			var wallpapers = GetUnlockedWallFloor();

			// The trailing 1 is the coins slot. For example, 1 equipment, 2 wall/floor items,
			// level 2 (capacity notice 1), no expansion and 1 resource give 1+2+1+0+1+1 = 6 slots.
			int itemsCount = unlocks.Count + wallpapers.Count + NotifyAboutCapacity() + NotificationAboutExpand() + PlayerProfile.levelUpReward.resources.Count + 1;
			gui.levelUp.UpdateItemsCount(itemsCount);

			int itemsOnView = 0;

			// Continuing the example, coins take slot 0, equipment slot 1, wall/floor items slots
			// 2–3, capacity slot 4, and the resource slot 5.
			itemsOnView += PushCoins(itemsOnView, PlayerProfile.levelUpReward.value);
			itemsOnView += PushEquipsToUnlocksView(itemsOnView, unlocks);
			itemsOnView += PushWallFloorToUnlocksView(wallpapers, itemsOnView);
			itemsOnView += PushCapacityUnlock(itemsOnView);
			itemsOnView += PushExpandUnlock(itemsOnView);
			itemsOnView += PushResources(itemsOnView);
		}

		private List<EstateType> GetUnlockedEquipment()
		{
			var equipments = DataTables.instance.estateTypes;
			var feasibleForShopEquipment = Shop.AllShops.SelectMany(shop => shop.GetItems<EstateShopItem>()).ToList();
			List<EstateType> unlockedEquipmentList = new List<EstateType>();
			foreach (var equip in equipments) {
				// Equipment counts only if its level requirement equals this exact level and at
				// least one shop sells an item with the same id.
				if (equip.Value.levelRequirement == Level && feasibleForShopEquipment.Any(item => item.Id == equip.Value.id)) {
					unlockedEquipmentList.Add(equip.Value);
				}
			}
			return unlockedEquipmentList;
		}

		private List<InteriorShopItem> GetUnlockedWallFloor()
		{
			return Shop.AllShops.SelectMany(shop => shop.GetItems<InteriorShopItem>()).Where(paint => paint.Price.Level == Level).ToList();
		}

		/// <summary>
		/// Every level from 3 down gets the capacity notice.
		/// </summary>
		private int NotifyAboutCapacity() { return (Level <= 3) ? 1 : 0; }

		private int NotificationAboutExpand()
		{
			// The result is 1 when any expansion entry keyed by room name "Club" unlocks at
			// exactly this level.
			return (!DataTables.instance.expand.Any(x => x.Key.roomName == "Club" && x.Value.unlockLevel == Level)) ? 0 : 1;
		}

		private int PushCoins(int offsetIdx, int count)
		{
			if (count > 0) {
				LevelUpUnlockItem item = gui.levelUp.items[offsetIdx];
				item.coins = count;
			}
			return (count > 0) ? 1 : 0;
		}

		private int PushEquipsToUnlocksView(int offsetIdx, List<EstateType> list)
		{
			var shops = Shop.AllShops;
			for (int idx = 0; idx < list.Count; ++idx) {
				var item = list[idx];
				var unlockItem = gui.levelUp.items[idx + offsetIdx];

				// Only Hall and Decor items get a prefab name, and only when a shop item with a
				// prefab is found. Other subtypes still use up their slot, because the method
				// returns the full list count.
				if (item.itemType == EstateType.Subtype.Hall || item.itemType == EstateType.Subtype.Decor) {
					var estateItem = shops.SelectMany(shop => shop.GetItems<EstateShopItem>()).FirstOrDefault(shopItem => shopItem.Id == item.id);
					var prefab = estateItem?.MeshPrefab;
					if (prefab != null) {
						unlockItem.prefabName = prefab;
					}
				}
			}

			return list.Count;
		}

		private int PushWallFloorToUnlocksView(List<InteriorShopItem> list, int offsetIdx)
		{
			for (int idx = 0; idx < list.Count; ++idx) {
				var item = list[idx];
				var unlockItem = gui.levelUp.items[idx + offsetIdx];
				unlockItem.wallFloorIdx = item.Id;

			}
			return list.Count;
		}

		private int PushCapacityUnlock(int offsetIdx)
		{
			if (NotifyAboutCapacity() > 0) {
				LevelUpUnlockItem item = gui.levelUp.items[offsetIdx];
				item.capacityOn = true;
			}
			// NotifyAboutCapacity is evaluated again here, so the returned count matches the one
			// used in the item total.
			return NotifyAboutCapacity();
		}

		private int PushExpandUnlock(int offsetIdx)
		{
			if (NotificationAboutExpand() > 0) {
				LevelUpUnlockItem item = gui.levelUp.items[offsetIdx];
				item.expandOn = true;
				return 1;
			}
			return 0;
		}

		private int PushResources(int offsetIdx)
		{
			var resources = PlayerProfile.levelUpReward.resources;
			if (resources.Count > 0) {
				int resourceIdx = 0;
				foreach (var resource in resources) {
					// The post-increment puts the first resource at offsetIdx itself. Each
					// resource is shown by its sprite with the fixed amount 1.
					LevelUpUnlockItem item = gui.levelUp.items[offsetIdx + resourceIdx++];
					item.SetResource(SingletonResource<GUICollections>.instance.GetSprite(resource.Key), 1);
				}
			}
			return PlayerProfile.levelUpReward.resources.Count;
		}
	}
}
