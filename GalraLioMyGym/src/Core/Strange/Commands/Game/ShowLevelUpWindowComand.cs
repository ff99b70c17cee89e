/*
 * Shows the level-up window for the injected Level, fills in its rewards and unlock slots, and
 * keeps the command retained until the window hides. Execute finds the window under the scene's
 * GUIRoot. PrepareLevelUpWindow first counts the unlocks (equipment, wall and floor items,
 * capacity, club expansion) so the view can size its item list. Each Push method then writes into
 * consecutive slots from a shared running offset. Rewarded-video events re-run UpdateAdView while
 * the window is open, and closing it grants the base reward, removes those handlers and releases
 * the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Content;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using strange.extensions.command.impl;
using GalraLio.MyGym.Data.Estate;
using Object = UnityEngine.Object;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
	public class ShowLevelUpWindowComand : Command
	{
		/// <summary>
		/// Set in Execute and cleared on close, after the ad handlers that read it have been
		/// removed.
		/// </summary>
		LevelUpView view;
		
		[Inject] public int Level { get; set; }

		[Inject] public ILogicPlayerProfile PlayerProfile { get; set; }

		[Inject] public IPlayerProfileManager IPlayerProfileManager { get; set; }

		[Inject] public IResourcesProvider ResourcesProvider { get; set; }

		[Inject] public LogicAdvertisements LogicAdvertisements { get; set; }

		[Inject] public ShoppingProvider Shop { get; set; }

		public override void Execute()
		{
			Retain();

			view = Object.FindObjectOfType<GUIRoot>().levelUp;
			view.Level = Level;
			view.Show();
			PrepareLevelUpWindow();
			// The base level-up reward is granted only from this hide callback, so every close
			// path, ad or not, goes through it. A level-up while the window still shows adds its
			// callback to the earlier one's, so the earlier command is closed and released too.
			view.OnHide_Callback += OnLevelUpClosed;
			Advertisements.Advertisements.instance.onRewardedVideoWatched += UpdateAdView;
			Advertisements.Advertisements.instance.onRewardedVideoAvailable += UpdateAdView;
			Advertisements.Advertisements.instance.UpdateAdverticementEnabled_Callback += UpdateAdView;
		}

		/// <summary>
		/// Shows the video button only while an ad is available for the reward's placement. The
		/// multiplier shown is the larger of the resource and currency multipliers, so 2 and 3
		/// shows 3. The multiplier reward is granted only when the video completes, but the window
		/// hides either way, and that hide still grants the base reward.
		/// </summary>
		void UpdateAdView()
		{
			LevelUpReward rewardConfig = view.RewardConfig;
			if (LogicAdvertisements.IsRewardedVideoAvailable(rewardConfig.PlacementStr))
			{
				view.MultiplierReward = Math.Max(rewardConfig.MultiplierResource, rewardConfig.MultiplierCurrency);
				view.RewardedVideoGUI(true, () =>
				{
					LogicAdvertisements.ShowRewardedVideo(onComplete =>
					{
						if (onComplete) PlayerProfile.GiveMultiplierLevelUpReward();
						view.Hide();
					}, rewardConfig.PlacementStr);
				});
			}
			else view.RewardedVideoGUI(false);
		}

		void PrepareLevelUpWindow()
		{
			UpdateAdView();
			view.ClearRewardContainer();
			view.CreateRewardResourceView(PlayerProfile.levelUpReward.value);
			var resources = PlayerProfile.levelUpReward.resources;
			foreach (var resource in resources)
				view.CreateRewardResourceView(resource.Value, Logic.Storables.Storable.GetIcon(resource.Key));

			var equips = GetUnlockedEquipment();
			var interiors = GetUnlockedWallFloor();
			// This total must match the slots filled below, because each Push writes at
			// view.items[offset]. For example, 2 equipment items, 1 interior item, level 3
			// (capacity on) and no expansion give 4 slots, indices 0 to 3.
			int total = equips.Count + interiors.Count + NotifyAboutCapacity() + NotificationAboutExpand();

			view.UpdateItemsCount(total);
			// Each Push returns how many slots it used, so the next one starts right after it.
			int offsetIdx = 0;
			offsetIdx += PushEquipsToUnlocksView(offsetIdx, equips);
			offsetIdx += PushWallFloorToUnlocksView(interiors, offsetIdx);
			offsetIdx += PushCapacityUnlock(offsetIdx);
			offsetIdx += PushExpandUnlock(offsetIdx);
		}

		/// <summary>
		/// Keeps only shops equal to the default shop, so all unlock lookups see the default shop's
		/// items alone.
		/// </summary>
		IEnumerable<Logic.Shop.Facade.Shop> ShopProvider()
		{
			return Shop.AllShops.Where(shop => shop.Equals(Shop.DefaultShop)).ToList();
		}

		/// <summary>
		/// Collects equipment whose level requirement equals exactly this Level and whose id the
		/// default shop sells. Types missing from the shop are skipped.
		/// </summary>
		List<EstateType> GetUnlockedEquipment()
		{
			var equip = DataTables.instance.estateTypes;
			var unlocks = new List<EstateType>();
			var shopItems = ShopProvider().SelectMany(shop => shop.GetItems<Logic.Shop.Items.EstateShopItem>()).ToList();
			foreach (var item in equip)
			{
				if (item.Value.levelRequirement == Level)
				{
					if (shopItems.Any(shopItem => shopItem.Id == item.Value.id))
					{
						unlocks.Add(item.Value);
					}
				}
			}
			return unlocks;
		}

		List<Logic.Shop.Items.InteriorShopItem> GetUnlockedWallFloor()
		{
			// Interior items count as unlocked when their price level equals this Level.
			return ShopProvider().SelectMany(shop => shop.GetItems<Logic.Shop.Items.InteriorShopItem>()).Where(paint => paint.Price.Level == Level).ToList();
		}

		int NotifyAboutCapacity()
		{
			// One capacity slot for levels up to 3, none above.
			return Level > 3 ? 0 : 1;
		}

		int NotificationAboutExpand()
		{
			// One slot if any Club expansion unlocks at this Level; several matching entries still
			// count as one.
			return DataTables.instance.expand.Any(x => x.Key.roomName == "Club" && x.Value.unlockLevel == Level) ? 1 : 0;
		}

		/// <summary>
		/// Training items get an icon looked up by their loc name id. Decor items get the prefab
		/// name of the matching shop item, and the slot is left unchanged when there is none. Other
		/// subtypes occupy a slot without either.
		/// </summary>
		int PushEquipsToUnlocksView(int offsetIdx, List<EstateType> list)
		{
			var shops = ShopProvider();
			for (int i = 0; i < list.Count; i++)
			{
				var item = list[i];
				var unlock = view.items[i + offsetIdx];

				if (item.itemType == EstateType.Subtype.Training)
				{
					unlock.Icon = ResourcesProvider.GetEquipmentIcon(item.locNameId);
				}

				if (item.itemType == EstateType.Subtype.Decor)
				{
					var prefab = shops.SelectMany(shop => shop.GetItems<Logic.Shop.Items.EstateShopItem>()).FirstOrDefault(shopItem => shopItem.Id == item.id)?.MeshPrefab;

					if (prefab != null) unlock.prefabName = prefab;
				}
			}
			return list.Count;
		}

		int PushWallFloorToUnlocksView(List<Logic.Shop.Items.InteriorShopItem> list, int offsetIdx)
		{
			for (int i = 0; i < list.Count; i++)
			{
				var item = list[i];
				var unlock = view.items[i + offsetIdx];

				unlock.EnableAsInteriorItem(item);
			}
			return list.Count;
		}

		int PushCapacityUnlock(int offsetIdx)
		{
			if (NotifyAboutCapacity() > 0)
			{
				// Only one slot is needed, so it is written at the offset itself.
				LevelUpUnlockItem unlock = view.items[offsetIdx];
				unlock.capacityOn = true;
			}
			return NotifyAboutCapacity();
		}

		int PushExpandUnlock(int offsetIdx)
		{
			if (NotificationAboutExpand() > 0)
			{
				LevelUpUnlockItem unlock = view.items[offsetIdx];
				unlock.expandOn = true;
				return 1;
			}
			return 0;
		}

		[Obsolete]
		int PushResources(int offsetIdx)
		{
			var resources = PlayerProfile.levelUpReward.resources;
			if (resources.Count > 0)
			{
				int counter = 0;
				foreach (var resource in resources)
				{
					LevelUpUnlockItem unlock = view.items[offsetIdx + counter];
					unlock.SetResource(Logic.Storables.Storable.GetIcon(resource.Key), 1);
					counter++;
				}
			}
			return PlayerProfile.levelUpReward.resources.Count;
		}

		[Obsolete]
		int PushCoins(int offsetIdx, int count)
		{
			if (count > 0)
			{
				LevelUpUnlockItem unlock = view.items[offsetIdx];
				unlock.coins = count;
			}
			return count > 0 ? 1 : 0;
		}
		
		/// <summary>
		/// Grants the base reward first, then detaches the ad handlers and the hide callback before
		/// Release, so the long-lived singleton and view keep no references to this released
		/// command.
		/// </summary>
		void OnLevelUpClosed()
		{
			PlayerProfile.GiveLevelUpReward();
			Advertisements.Advertisements.instance.onRewardedVideoWatched -= UpdateAdView;
			Advertisements.Advertisements.instance.onRewardedVideoAvailable -= UpdateAdView;
			Advertisements.Advertisements.instance.UpdateAdverticementEnabled_Callback -= UpdateAdView;
			view.OnHide_Callback = null;
			view = null;
			Release();
		}
	}
}
