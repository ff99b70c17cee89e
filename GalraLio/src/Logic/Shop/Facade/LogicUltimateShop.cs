/*
 * Builds the shop's item catalogs from the data tables and answers the presentation layer's
 * questions about each item: lock state, stock, ownership, cooldown timers, IAP prices, rewarded
 * ads and the promo offer. Unity calls Awake to fill the lists, then Start, which computes the
 * decor unlock level and subscribes to level-up and IAP purchase events; OnDestroy removes those
 * handlers. Persistent state (purchased paints, sport resource timers, new-item marks, promo info)
 * lives in the shop's persistent data, and most changes to it schedule a save. On each level-up,
 * items whose level equals the new level are marked new and the presenter is told to refresh.
 */
using Core;
using Core.EventSystem;
using Data;
using Presentation.Facades;
using UnityEngine;

using System.Collections.Generic;
using Core.Advertisement;
using Core.Analytics;
using Logic.FacadesBase;
using Logic.Serialization;
using Logic.Shop;
using Logic.PlayerProfile.Events;
using System.Linq;
using System;
using BridgeBinder;
using Data.Estate;
using Data.Estate.Static;
using Data.Pipeline;
using Data.Room;
using Data.Sport;
using View.UI;
using Domain.Quests.Data.Common;

namespace Logic.Shop.Facade
{
	/// <summary>
	/// Facade component bound to PresentationUltimateShop through the bridge attributes;
	/// DisallowMultipleComponent keeps it to one instance per GameObject.
	/// </summary>
	[AddComponentMenu("Kingdom/Logic/Shop/Facade/Logic Ultimate Shop")]
	[BindBridgeInterface(typeof(PresentationUltimateShop))]
	[DisallowMultipleComponent]
	public class LogicUltimateShop : BaseLogicFacade
	{
		/// <summary>
		/// Turns a sport club expand stage into a LockType value and back: GetLock adds it and
		/// GetRoomNameForLock subtracts it. Example: requiredUpgradeLevel 2 gives (LockType)6, and
		/// 6 - 4 = 2 recovers the stage.
		/// </summary>
		private const int expandLockTypeOffset = 4;

		/// <summary>
		/// Set by Subscribe. It must be set before a level-up or IAP event arrives, because
		/// OnLevelUp and OnIAPPurchase call it directly.
		/// </summary>
		private PresentationUltimateShop presenter;
		/// <summary>
		/// Catalog lists are filled once in Awake. Each item carries a type tag, and the query
		/// methods below branch on it.
		/// </summary>
		public List<UltimateShopItemData> itemsEquip = new List<UltimateShopItemData>();
		public List<UltimateShopItemData> itemsInterior = new List<UltimateShopItemData>();
		public List<UltimateShopItemData> itemsDecor = new List<UltimateShopItemData>();
		public List<UltimateShopItemData> itemsSportEquip = new List<UltimateShopItemData>();
		public List<UltimateShopItemData> itemsSportResources = new List<UltimateShopItemData>();
		/// <summary>
		/// Bank coin items have ids 0–5. Bank bucks items have ids 6–11. Each id equals the item's
		/// row index in bankShop, so GetIapInfo and GetOldShopItemData can use it to index that
		/// table.
		/// </summary>
		public List<UltimateShopItemData> itemsBankCoins = new List<UltimateShopItemData>();
		public List<UltimateShopItemData> itemsBankBucks = new List<UltimateShopItemData>();
		/// <summary>
		/// Reset to bucks and then overwritten each time a rewarded ad reports back in
		/// ShowRewardedAd.
		/// </summary>
		public Cost.CostType advertisementRewardType = Cost.CostType.BucksOnly;
		public int advertisementRewardCount = 1;

		/// <summary>
		/// Each access reads the purchase protocol from gameCore, so a replaced protocol is picked
		/// up without caching.
		/// </summary>
		public IShopPurchaseProtocol buyEquipmentDecor { get { return gameCore.equipmentDecorShopPurchaseProtocol; } }
		public IShopPurchaseProtocol buyInterior { get { return gameCore.wallFloorShopPurchaseProtocol; } }
		public IShopPurchaseProtocol buyIAP { get { return gameCore.iapShopPurchaseProtocol; } }


		/// <summary>
		/// True while the sport club room's expand stage is 0 or below.
		/// </summary>
		public bool lockSportFeatures { get { return LockSportFeatures(); } }

		/// <summary>
		/// decorStartLevel is only set in Start. Until then it stays 0.
		/// </summary>
		public bool lockDecor { get { return decorStartLevel > playerProfile.level; } }

		public int decorStartLevel { get; private set; }

		/// <summary>
		/// A negative promoPurchaseId means no active promo. OnIAPPurchase and
		/// GetTimerForPromoPurchase end a promo by writing -1.
		/// </summary>
		public bool isPromoPurchaseEnable { get { return data.promoInfo != null && data.promoInfo.promoPurchaseId >= 0; } }

		public int currentPromoId { get { return data.promoInfo == null ? 0 : data.promoInfo.promoPurchaseId; } }

		public bool promoPurchaseWasShow { get { return data.promoInfo != null && data.promoInfo.wasShow; } }

		/// <summary>
		/// Shared persistent shop state. Every read goes through gameCore, so all methods see the
		/// same object.
		/// </summary>
		LogicShop.PersistentData data { get { return gameCore.shop.persistentData; } }

		/// <summary>
		/// While any tutorial runs, sport resource purchases pass the force flag to AddResource.
		/// </summary>
		public bool forceBuySportResource { get { return isAnyTutorialRunning; } }
		public bool isClubInEditMode { get { return gameCore.equipmentManager.isInEditMode; } }

		[BindBridgeSubscribe]
		void Subscribe(PresentationUltimateShop presenter)
		{
			this.presenter = presenter;
		}

		private void Start()
		{
			// Finds the lowest level requirement among Decor estate types. Non-decor entries map
			// to int.MaxValue so they never win; if no Decor type exists, the result is
			// int.MaxValue and lockDecor is true at every level.
			decorStartLevel = DataTables.instance.estateTypes.Min(d => (d.Value.itemType != EstateType.Subtype.Decor) ? int.MaxValue : d.Value.levelRequirement);

			// Both subscriptions are paired with removals in OnDestroy. Without those, the static
			// level-up event would keep calling a destroyed component.
			StaticEvent<LevelUpEvent.Delegate, int>.Event += OnLevelUp;
			gameCore.shop.onIAPProcessPurchase += OnIAPPurchase;
		}

		private void OnDestroy()
		{
			StaticEvent<LevelUpEvent.Delegate, int>.Event -= OnLevelUp;
			gameCore.shop.onIAPProcessPurchase -= OnIAPPurchase;
		}

		void Awake()
		{
			// Equip and Decor come from generic tables read by column name. The other categories
			// use typed rows.
			InitItems(itemsEquip, DataTables.instance.equipmentShop, UltimateShopItemType.Equip);
			InitItems(itemsDecor, DataTables.instance.decorShop, UltimateShopItemType.Decor);

			InitInteriorItems();
			InitSportEquip();
			InitSportResources();

			InitBankCoins();
			InitBankBucks();
		}

		/// <summary>
		/// Reads columns by name. A row without "level" falls back to the estate type's
		/// levelRequirement, so its id must then exist in estateTypes. A missing "price" becomes
		/// -1.
		/// </summary>
		void InitItems(List<UltimateShopItemData> items, TableData table, UltimateShopItemType type)
		{
			for (int i = 0; i < table.rows.Length; i++)
			{
				UltimateShopItemData data = new UltimateShopItemData();
				TableDataRow row = table.rows[i];

				int level = row.GetInt("level", -1);
				if (level == -1) level = DataTables.instance.estateTypes[row.id].levelRequirement;

				data.id = row.id;
				data.name = Loc.Get(row.GetString("name", ""));
				// The level stored in Cost is what GetLock compares with the player's level and
				// what DetectNewItems matches against.
				data.cost = new Cost(row.GetString("price_type", ""), row.GetInt("price", -1), level);
				data.meshPrefab = row.GetString("mesh_prefab", "");
				data.type = type;

				items.Add(data);
			}
		}

		/// <summary>
		/// Same mapping as InitItems, but from typed shopEquip rows. Here the level always comes
		/// from estateTypes.
		/// </summary>
		void InitEquipItems()
		{
			var rows = DataTables.instance.shopEquip;
			var items = itemsEquip;
			for (int i = 0; i < rows.Length; i++)
			{
				UltimateShopItemData item = new UltimateShopItemData();
				var row = rows[i];

				int level = DataTables.instance.estateTypes[row.id].levelRequirement;
				item.name = Loc.Get(row.name);
				item.id = row.id;
				item.cost = new Cost(row.price_type, row.price, level);
				item.meshPrefab = row.mesh_prefab;
				item.type = UltimateShopItemType.Equip;

				items.Add(item);
			}
		}

		/// <summary>
		/// Interior (paint) items take their level from the row itself and get no mesh prefab.
		/// </summary>
		void InitInteriorItems()
		{
			var rows = DataTables.instance.shopInterior;
			var items = itemsInterior;
			for (int i = 0; i < rows.Length; i++)
			{
				UltimateShopItemData item = new UltimateShopItemData();
				var row = rows[i];

				item.name = Loc.Get(row.name);
				item.id = row.id;
				item.cost = new Cost(row.price_type, row.price, row.level);
				item.type = UltimateShopItemType.Interior;

				items.Add(item);
			}
		}

		void InitDecorItems()
		{
			var rows = DataTables.instance.shopDecor;
			var items = itemsDecor;
			for (int i = 0; i < rows.Length; i++)
			{
				UltimateShopItemData item = new UltimateShopItemData();
				var row = rows[i];

				int level = DataTables.instance.estateTypes[row.id].levelRequirement;
				item.name = Loc.Get(row.name);
				item.id = row.id;
				item.cost = new Cost(row.price_type, row.price, level);
				item.meshPrefab = row.mesh_prefab;
				item.type = UltimateShopItemType.Decor;

				items.Add(item);
			}
		}

		/// <summary>
		/// Sport equipment reuses the cost from its table row as it is, including the level stored
		/// there.
		/// </summary>
		void InitSportEquip()
		{
			var rows = DataTables.instance.sportEquipment;
			var items = itemsSportEquip;
			for (int i = 0; i < rows.Length; i++)
			{
				UltimateShopItemData item = new UltimateShopItemData();
				var row = rows[i];

				item.name = Loc.Get(row.name);
				item.id = row.id;
				item.cost = row.cost;
				item.meshPrefab = row.meshPrefab;
				item.type = UltimateShopItemType.SportEquip;

				items.Add(item);
			}
		}

		/// <summary>
		/// Resource ids are enum values cast to int. The icon is looked up by that id, so
		/// storageIcons needs an entry at every resource id.
		/// </summary>
		void InitSportResources()
		{
			var rows = DataTables.instance.sportResources;
			var items = itemsSportResources;
			for (int i = 0; i < rows.Length; i++)
			{
				UltimateShopItemData item = new UltimateShopItemData();
				var row = rows[i];

				item.name = Loc.Get(row.name);
				item.id = (int)row.id;
				item.cost = row.cost;
				item.icon = GUICollections.instance.storageIcons.items[item.id].sprite;
				item.type = UltimateShopItemType.SportResources;

				items.Add(item);
			}
		}

		/// <summary>
		/// Reads rows 0–5 with id equal to row index, and takes the matching bank texture by the
		/// same index. Enum.Parse is case-insensitive but throws if the badgeType text names no
		/// BankBadgeType member.
		/// </summary>
		void InitBankCoins()
		{
			TableData tdBank = DataTables.instance.bankShop;
			List<UltimateShopItemData> items = itemsBankCoins;

			// первые 6 элементов таблицы shop_bank.tab - монеты
			for (int i = 0; i < 6; i++)
			{
				UltimateShopItemData itemData = new UltimateShopItemData();
				TableDataRow row = tdBank.rows[i];

				itemData.type = UltimateShopItemType.Bank;
				itemData.name = Loc.Get(row.GetString("name", ""));
				itemData.id= i;
				itemData.cost = new Cost(Cost.CostType.CoinsOnly, row.GetInt("coins", -1), 0);
				itemData.icon = GUICollections.instance.shopBankTextures.array[i];
				itemData.badgeType = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), row.GetString("badgeType", ""), true);
				itemData.percent = row.GetInt("percent", 0);

				items.Add(itemData);
			}
		}

		void InitBankBucks()
		{
			TableData tdBank = DataTables.instance.bankShop;
			List<UltimateShopItemData> items = itemsBankBucks;
			// Bucks rows follow the six coin rows. An item's id and its texture index are both its
			// row index 6–11.
			int startingOffset = 6;

			for (int i = 0; i < 6; i++)
			{
				UltimateShopItemData itemData = new UltimateShopItemData();
				TableDataRow row = tdBank.rows[i + startingOffset];

				itemData.type = UltimateShopItemType.Bank;
				itemData.name = Loc.Get(row.GetString("name", ""));
				itemData.id = i + startingOffset;
				itemData.cost = new Cost(Cost.CostType.BucksOnly, row.GetInt("bucks", -1), 0);
				itemData.icon = GUICollections.instance.shopBankTextures.array[i + startingOffset];
				itemData.badgeType = (BankBadgeType)Enum.Parse(typeof(BankBadgeType), row.GetString("badgeType", ""), true);
				itemData.percent = row.GetInt("percent", 0);

				items.Add(itemData);
			}
		}

		/// <summary>
		/// Linear search of bucks items, then coin items. Returns null when no id matches.
		/// </summary>
		public UltimateShopItemData BankItemByIdx(int idx)
		{
			foreach (UltimateShopItemData itemData in itemsBankBucks)
			{
				if (itemData.id == idx)
					return itemData;
			}

			foreach (UltimateShopItemData itemData in itemsBankCoins)
			{
				if (itemData.id == idx)
					return itemData;
			}

			return null;
		}



		bool LockSportFeatures()
		{
			// Resolves the sport club's room name first, because the expand stage is looked up per
			// room name.
			return gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)) <= 0;
		}

		/// <summary>
		/// Converts to the legacy ShopItemData. Decor, Equip and SportEquip resolve estateTypeData
		/// by id. Bank reads IAP info and product id from the bankShop row at the item id. Interior
		/// sets only its category, and SportResources falls to UNKNOWN.
		/// </summary>
		public ShopItemData GetOldShopItemData(UltimateShopItemData data)
		{
			ShopItemData oldItemData = new ShopItemData();

			switch (data.type)
			{
				case UltimateShopItemType.Decor:
					oldItemData.category = ShopItemCategory.DECORS;
					oldItemData.estateTypeData = DataTables.instance.estateTypes[data.id];
					break;
				case UltimateShopItemType.Equip:
					oldItemData.category = ShopItemCategory.EQUIPMENTS;
					oldItemData.estateTypeData = DataTables.instance.estateTypes[data.id];
					break;
				case UltimateShopItemType.Interior:
					oldItemData.category = ShopItemCategory.PAINTS;
					break;
				case UltimateShopItemType.Bank:
					oldItemData.category = ShopItemCategory.BANK;
					oldItemData.bankItemData = new BankItemData
					{
						productInfo = GetIapInfo(data.id),
						iapProductId = DataTables.instance.bankShop.rows[data.id].GetString("iap_id", "")
					};
					break;
				case UltimateShopItemType.SportEquip:
					oldItemData.category = ShopItemCategory.SPORT_EQUIPMENTS;
					oldItemData.estateTypeData = DataTables.instance.estateTypes[data.id];
					break;
				default:
					oldItemData.category = ShopItemCategory.UNKNOWN;
					break;
			}

			oldItemData.name = Loc.Get(data.name);
			oldItemData.price = data.cost;
			oldItemData.id = data.id;

			return oldItemData;
		}

		/// <summary>
		/// Sport resources return the stored count. Sport equipment returns the number of owned
		/// pieces of that estate type that are not locked. Every other type gets an empty string.
		/// </summary>
		public string GetItemsInStorage(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.SportResources)
			{
				return playerProfile.storage.GetResourcesCount((Data.PlayerProfile.ResourceType)item.id).ToString();
			}
			else if (item.type == UltimateShopItemType.SportEquip)
			{
				return gameCore.equipmentManager.equipment.Count(p => p.Value.data.estateType.id == item.id && !p.Value.data.isLocked).ToString();
			}
			else return string.Empty;
		}

		/// <summary>
		/// For Equip, returns "placed/max", e.g. 3 placed with a limit of 5 gives "3/5", and
		/// outOfStock is set only when the two are equal. SportEquip returns an empty string but
		/// sets outOfStock when the club has no locked static slot left for this equipment.
		/// </summary>
		public string GetItemsInStock(UltimateShopItemData item, out bool outOfStock)
		{
			outOfStock = false;

			if (item.type == UltimateShopItemType.Equip)
			{
				int placedCount = gameCore.equipmentManager.GetEquipmentsCount(item.id);
				int maxCount = gameCore.equipmentManager.maxSameEquipmentCount;

				outOfStock = placedCount == maxCount;
				return placedCount + "/" + maxCount;
			}
			else if (item.type == UltimateShopItemType.SportEquip)
			{
				StaticEquipmentID? lockedEquipmentId = gameCore.equipmentManager.FindAvailableLockedStaticEquipment(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub), item.id);

				outOfStock = lockedEquipmentId.HasValue == false;
			}

			return string.Empty;
		}

		/// <summary>
		/// Only sport resources are bought here. Every other type returns false.
		/// </summary>
		public bool TryBuy(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.SportResources)
				return TryBuySportRes(item);

			return false;
		}

		/// <summary>
		/// Spends first, then adds one unit. If storage refuses it, the same cost is given back as
		/// a reward and false is returned. The immediate save and the achievement event happen only
		/// on success.
		/// </summary>
		bool TryBuySportRes(UltimateShopItemData item)
		{
			Analytics.MoneyInfo moneyInfo = new Analytics.MoneyInfo("SportResource", ((Data.PlayerProfile.ResourceType)item.id).ToString());
			if (gameCore.playerProfile.SpendMoney(item.cost, moneyInfo))
			{
				if (gameCore.playerProfile.storage.AddResource((Data.PlayerProfile.ResourceType)item.id, 1, forceBuySportResource, new Analytics.MoneyInfo("Shop", ((Data.PlayerProfile.ResourceType)item.id).ToString())))
				{
					gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
					StaticEvent<Achievements.BuySportResource.Delegate>.Send();

					return true;
				}
				else
				{
					Debug.LogError("Can't add buyed resource " + item.id + " to storage");
					gameCore.playerProfile.AddReward(item.cost, moneyInfo);
				}
			}

			return false;
		}

		/// <summary>
		/// The level check runs first for every type. For SportEquip, idx indexes sportEquipment
		/// directly, which matches positions in itemsSportEquip because that list is built from the
		/// same array in the same order.
		/// </summary>
		public ShopUltimateViewItem.LockType GetLock(UltimateShopItemData item, int idx)
		{
			// проверка на уровень
			if (item.cost.level > playerProfile.level)
				return ShopUltimateViewItem.LockType.Level;


			if (item.type == UltimateShopItemType.SportEquip)
			{
				SportEquipData[] aSportEquipData = DataTables.instance.sportEquipment;
				if (aSportEquipData[idx].requiredUpgradeLevel > gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)))
					return (ShopUltimateViewItem.LockType)(expandLockTypeOffset + aSportEquipData[idx].requiredUpgradeLevel);
			}
			else if (item.type == UltimateShopItemType.SportResources)
			{
				var sportExercises = DataTables.instance.sportExercises;
				SportEquipData[] aSportEquipData = DataTables.instance.sportEquipment;

				// A resource is expand-locked if any exercise that consumes it needs equipment
				// above the club's current stage. The first such exercise decides the LockType
				// value.
				for (int i = 0; i < sportExercises.Length; i++)
				{
					if ((int)sportExercises[i].needResource == item.id)
					{
						// Exercises whose equipmentId matches no equipment give null and are
						// skipped.
						SportEquipData virdEquip = aSportEquipData.FirstOrDefault(e => e.id == sportExercises[i].equipmentId);
						if (virdEquip != null)
						{
							if (virdEquip.requiredUpgradeLevel > gameCore.roomManager.GetRoomExpandStage(gameCore.roomManager.GetRoomNameOfType(RoomType.SportClub)))
								return (ShopUltimateViewItem.LockType)(expandLockTypeOffset + virdEquip.requiredUpgradeLevel);
						}
					}
				}

				// проверка на время, только для спорта
				if (data.timersSportRes.ContainsKey(item.id))
					return ShopUltimateViewItem.LockType.Time;

				// проверка на уровень
				if (item.cost.level > playerProfile.level)
					return ShopUltimateViewItem.LockType.Level;

			}
			else if (item.type == UltimateShopItemType.Equip)
			{
				// Any positive area shortfall from GetNeedSizeForEquip means the gym is too small.
				if (GetNeedSizeForEquip(item) > 0)
					return ShopUltimateViewItem.LockType.GymSize;
			}

			return ShopUltimateViewItem.LockType.None;
		}

		/// <summary>
		/// Only Interior paints track ownership. Every other type reports not owned.
		/// </summary>
		public bool IsItemOwned(UltimateShopItemData item)
		{
			return item.type == UltimateShopItemType.Interior ? data.purchasedPaints.Exists(i => i == item.id) : false;
		}

		/// <summary>
		/// Adds a paint at most once and saves on this frame only when the list actually changed.
		/// </summary>
		public void RegisterOwnership(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.Interior)
			{
				if (!data.purchasedPaints.Exists(i => i == item.id))
				{
					data.purchasedPaints.Add(item.id);
					gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
				}
			}
		}

		/// <summary>
		/// Uses the unlockTimeSeconds of the last sportResources row with a matching id. A second
		/// call while a timer exists logs an error and keeps the existing timer.
		/// </summary>
		public void AddTimerForItem(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.SportResources)
			{
				if (data.timersSportRes.ContainsKey(item.id))
				{
					Debug.LogError("ACHTUNG. Can't add timer second time");
				}
				else
				{
					SportResourceData[] aSportResData = DataTables.instance.sportResources;
					float unlockTimeSeconds = 0;

					// Ищем таймер для данного спортивного ресурса и записываем его в unlockTimeSeconds
					foreach (SportResourceData resData in aSportResData)
					{
						if ((int)resData.id == item.id)
							unlockTimeSeconds = resData.unlockTimeSeconds;
					}

					// Если время таймера равно 0, то время таймера равно 1 минуте.
					if (unlockTimeSeconds == 0)
						unlockTimeSeconds = 60;

					// Добавляем таймер для данного спортивного ресурса
					data.timersSportRes.Add(item.id, new global::Core.Timer.TimerFloat(unlockTimeSeconds));
				}
			}
			else
				Debug.LogError("ACHTUNG. wrong item type");
		}

		/// <summary>
		/// A finished timer (secondsToFinish 0) is removed but still returned on this call. Later
		/// calls return null, and GetLock stops reporting Time.
		/// </summary>
		public global::Core.Timer.TimerFloat GetTimeForItem(UltimateShopItemData item)
		{
			if (data.timersSportRes.ContainsKey(item.id))
			{
				global::Core.Timer.TimerFloat timer = data.timersSportRes[item.id];

				if (timer.secondsToFinish == 0)
					data.timersSportRes.Remove(item.id);

				return timer;
			}

			else
				return null;
		}

		/// <summary>
		/// Asking to remove a timer that is not there only logs an error.
		/// </summary>
		public void RemoveTimerForItem(UltimateShopItemData item)
		{
			if (data.timersSportRes.ContainsKey(item.id))
			{
				data.timersSportRes.Remove(item.id);
			}
			else
			{
				Debug.LogError("Can't remove timer");
			}
		}

		/// <summary>
		/// idx is a bankShop row index. If the IAP manager has no info for the product id, an error
		/// is logged and whatever value GetProductInfo left in productInfo is returned.
		/// </summary>
		public global::Core.IAP.ProductInfo GetIapInfo(int idx)
		{
			string productId = DataTables.instance.bankShop.rows[idx].GetString("iap_id", "");
			global::Core.IAP.ProductInfo productInfo;

			if (!global::Core.PersistentCore.instance.iapManager.GetProductInfo(productId, out productInfo))
				Debug.LogError("Can't get product info");

			return productInfo;
		}

		/// <summary>
		/// Gives the store's localized price when the product can be bought, otherwise fixed
		/// English text.
		/// </summary>
		public string GetIapStringPrice(int idx)
		{
			global::Core.IAP.ProductInfo productInfo = GetIapInfo(idx);

			if (productInfo.availableToPurchase)
			{
				return productInfo.metaData.localizedPriceString;
			}
			else
				return "not available";
		}

		/// <summary>
		/// Only Decor items have a style. Every other type gets -1.
		/// </summary>
		public int GetStyle(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.Decor)
			{
				return DataTables.instance.estateTypes[item.id].style;
			}
			else
				return -1;
		}

		/// <summary>
		/// Returns 0 for non-Equip items, for ids missing from estateTypes, or when the equipment
		/// manager allows the purchase. Otherwise returns the area the manager says is still
		/// needed.
		/// </summary>
		public int GetNeedSizeForEquip(UltimateShopItemData item)
		{
			if (item.type == UltimateShopItemType.Equip)
			{
				EstateType eType;
				if (DataTables.instance.estateTypes.TryGetValue(item.id, out eType))
				{
					if (!gameCore.equipmentManager.IsCanBuyThis(item.id))
					{
						return gameCore.equipmentManager.SquareNeedForThis(item.id);
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// Reverses the GetLock offset: (LockType)6 gives stage 2, and a negative result gives "".
		/// The room name comes from the first sport equipment row with that upgrade level.
		/// </summary>
		public string GetRoomNameForLock(ShopUltimateViewItem.LockType lockType)
		{
			int requiredExpandLevel = (int)lockType - expandLockTypeOffset;
			if (requiredExpandLevel < 0)
				return "";

			SportEquipData[] aSportEquip = DataTables.instance.sportEquipment.Where(e => e.requiredUpgradeLevel == requiredExpandLevel).ToArray();
			if (aSportEquip.Any())
				return Loc.Get(aSportEquip.First().sportEquipRoomLocId);
			else
				return "";
		}

		/// <summary>
		/// Only Equip, Decor and Interior lists are scanned for new items. A new rewarded video is
		/// requested after the new-item and promo checks, before the presenter refreshes.
		/// </summary>
		void OnLevelUp(int lvl)
		{
			DetectNewItems(itemsEquip);
			DetectNewItems(itemsDecor);
			DetectNewItems(itemsInterior);

			gameCore.shop.DetectNewPromo();


			// Обновляем рекламу с наградой, так как мы повысили уровень
			Advertisements.instance.RequestRewardedVideo();

			presenter.UpdateNewItems();
		}

		/// <summary>
		/// Maps each stored new-item entry to the new shop's category. Duplicate entries are passed
		/// through as they are.
		/// </summary>
		public List<UltimateShopNewInfo> GetNew()
		{
			UltimateShopNewInfo info;

			List<UltimateShopNewInfo> result = new List<UltimateShopNewInfo>();

			foreach (NewItemType data in this.data.newItems)
			{
				info.id = data.id;
				info.type = OldShopToNew.Category(data.category);
				
				result.Add(info);
			}
			
			return result;
		}

		/// <summary>
		/// Removes every entry in the mapped legacy category. A save is scheduled only if something
		/// was removed.
		/// </summary>
		public void MarkNewItemsAsSeen(UltimateShopItemType category)
		{
			ShopItemCategory oldCat = NewShopToOld.Category(category);
			int removed = data.newItems.RemoveAll(x => x.category == oldCat);

			if (removed > 0) gameCore.ScheduleSave(ScheduledSaveType.SaveSoon);
		}

		/// <summary>
		/// An item counts as new only when its cost level equals the current level exactly.
		/// Matching entries are appended without checking for ones already stored.
		/// </summary>
		void DetectNewItems(List<UltimateShopItemData> items)
		{
			NewItemType newData;
			
			int currentLevel = gameCore.playerProfile.level;
			
			for (int i = 0; i < items.Count; i++)
			{
				UltimateShopItemData item = items[i];
				
				if (item.cost.level == currentLevel)
				{
					newData.id = item.id;
					// The legacy conversion is used only to get the category. Types that map to
					// UNKNOWN are logged and not stored.
					newData.category = GetOldShopItemData(item).category;

					if (newData.category != ShopItemCategory.UNKNOWN)
					{
						data.newItems.Add(newData);
					}
					else
					{
						Debug.LogError("DetectNewItems : UNKNOWN category");
					}
				}
			}
		}


		
		//------------------------------------+ Advertisement +------------------------------

		/// <summary>
		/// Возвращает true, если видео с вознаграждением доступно
		/// </summary>
		public bool IsRewardedVideoAvailable()
		{
			// Ads need both the balance-table start level and a video ready in the ad system.
			bool isBalanceOK = (gameCore.playerProfile.level >= DataTables.instance.balanceData.Advertisement.startLevel);
			bool isVideoReady = Advertisements.instance.IsRewardedVideoAvailable();

			return isBalanceOK && isVideoReady;
		}

		public bool IsRewardedVideoAvailableForTV()
		{
			// TV placement also needs the player to be at least at enableOnTVLevel.
			return IsRewardedVideoAvailable() && !(gameCore.playerProfile.level < DataTables.instance.balanceData.Advertisement.enableOnTVLevel);
		}

		public bool ShowRewardedAd(Action<bool, Cost> callback)
		{
			// The reward currency is chosen by name: "FitBucks" gives bucks, "Coins" gives coins,
			// and null or any other name stays bucks. Success is reported only for
			// ShowResult.Finished, with a Cost of level 1. The reward is not granted here; the
			// caller passes it to ConfirmRewardedAd.
			return Advertisements.instance.ShowRewardedAd((result, count_, currencyName) =>
			{
				advertisementRewardType = Cost.CostType.BucksOnly;
				if (currencyName != null)
				{
					if (currencyName.Contains("FitBucks"))
						advertisementRewardType = Cost.CostType.BucksOnly;
					else if (currencyName.Contains("Coins"))
						advertisementRewardType = Cost.CostType.CoinsOnly;
				}

				callback(result == ShowResult.Finished, new Cost(advertisementRewardType, count_, 1));
			}, gameCore.playerProfile.fitBucks);
		}

		//------------------------------------+ Advertisement +------------------------------
		
		
		public void ConfirmRewardedAd(Cost reward)
		{
			// A Cost of type None is refused with a warning. Any other type is added with
			// RewardedVideo analytics info.
			if (reward.type != Cost.CostType.None)
			{
				gameCore.playerProfile.AddReward(reward, new Analytics.MoneyInfo("RewardedVideo", "RewardedVideo"));
			}
			else
			{
				Debug.LogWarning("LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
			}
		}

		public ShopItemData FindShopItemByIAPProductId(string iapProductId)
		{
			return gameCore.shop.FindShopItemByIAPProductId(iapProductId);
		}

		/// <summary>
		/// A bank purchase whose product id contains "promo" ends the promo by setting its id to
		/// -1. Every IAP is saved on this frame and reported to the presenter.
		/// </summary>
		private void OnIAPPurchase(ShopItemData item)
		{
			if (item.bankItemData != null)
				if (item.bankItemData.Value.iapProductId.Contains("promo"))
					data.promoInfo.promoPurchaseId = -1;

			gameCore.ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			presenter.OnPurchaseIAP();
		}

		/// <summary>
		/// Returns the promo countdown while a promo is active. When it reaches zero, the promo id
		/// is set to -1, but the timer is still returned on this call; later calls return null.
		/// </summary>
		public global::Core.Timer.TimerFloat GetTimerForPromoPurchase()
		{
			if (data.promoInfo != null)
				if (data.promoInfo.promoPurchaseId >= 0)
				{
					global::Core.Timer.TimerFloat timer = data.promoInfo.promoTimeLeft;

					if (timer.secondsToFinish == 0)
						gameCore.shop.persistentData.promoInfo.promoPurchaseId = -1;

					return timer;
				}

			return null;
		}

		/// <summary>
		/// Starts the countdown only the first time an active promo is shown, using the duration in
		/// the promoPurchases entry at currentPromoId. Later calls keep the running timer because
		/// wasShow is then true.
		/// </summary>
		public void InitPromoPurchase()
		{
			if (data.promoInfo != null)
				if (data.promoInfo.promoPurchaseId >= 0 && !promoPurchaseWasShow)
				{
					PromoPurchases prPur = DataTables.instance.promoPurchases[currentPromoId];

					data.promoInfo.promoTimeLeft = new global::Core.Timer.TimerFloat((float)prPur.duration.TotalSeconds);
					data.promoInfo.wasShow = true;
				}
		}
	}
}
