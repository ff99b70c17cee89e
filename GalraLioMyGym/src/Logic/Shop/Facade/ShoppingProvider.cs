/*
 * Holds the game's shops and the saved shop state: owned floor and wall ids, items flagged as new,
 * and per-resource cooldown timers. The shop list starts with the default and one-time-offer
 * shops, and more can be registered. PrepareShops injects each shop and hands it the save model,
 * so it has to run after that model has been loaded or created. Level-ups add newly unlocked items
 * to the new list and broadcast its count, and marking items as seen removes them again. Buying a
 * sport resource starts a timer keyed by its storable type id, and loading advances that timer by
 * the time spent away.
 */
namespace GalraLio.MyGym.Logic.Shop.Facade
{
	using MyGym.Data;
	using MyGym.Core.EventSystem;
	using MyGym.Core.Timer;
	using MyGym.Data.Room;
	using MyGym.Logic.Currencies;
	using MyGym.Logic.Estate.Facade;
	using MyGym.Logic.FacadesBase;
	using MyGym.Logic.PlayerProfile;
	using MyGym.Logic.Serialization;
	using MyGym.Logic.Player.Wallet;
	using MyGym.Logic.Common.SkipLogic.Settings;
	using MyGym.Logic.Shop.Items;
	using MyGym.Core.Strange.Signals;
	using MyGym.View.UI.Windows;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public class ShoppingProvider : LogicComponent, IPersistent<ShopSaveModel>
	{
		/// <summary>
		/// Lookups match each shop's Id, so names passed to GetShop must equal the id of a shop in
		/// this list.
		/// </summary>
		private readonly List<Shop> shops = new List<Shop> { new DefaultShop(), new OneTimeOfferShop() };
		[Inject] public NewItemsCountUpdated NewItemsCountUpdated { get; set; }
		[Inject] public IEquipmentManager EquipmentManager { get; set; }
		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public LevelUpSignal LevelUpSignal { get; set; }
		[Inject] public InAppPurchasesProcessor PurchasesProcessor { private get; set; }
		public Priority LoadPriority => Priority.Simple;

		public Shop DefaultShop => GetShop("Default");

		/// <summary>
		/// Once any in-app purchase is recorded, in-app items come from the default shop. Before
		/// that, or when the processor or its data is missing, the lifted comparison is false and
		/// the one-time-offer shop is used.
		/// </summary>
		public Shop InAppShop => PurchasesProcessor?.persistentData?.PurchaseHistory?.Count > 0 ? DefaultShop : GetShop("OneTimeOffer");

		public void RegisterShop(Shop shop)
		{
			shops.Add(shop);
		}

		public Shop GetShop(string name)
		{
			// First throws when no shop has the name, unlike Get<T>, which returns null.
			return shops.First(shop => shop.Id == name);
		}

		public Shop Get<T>() where T : Shop
		{
			return shops.OfType<T>().FirstOrDefault();
		}

		public Shop GetShopForRoom(RoomType type)
		{
			if (type == RoomType.Club)
			{
				return DefaultShop;
			}

			// Non-club rooms need a registered shop whose Id equals the room type's enum name.
			return GetShop(type.ToString());
		}

		/// <summary>
		/// Returns a copy, so callers cannot add or remove shops through it.
		/// </summary>
		public List<Shop> AllShops => shops.ToList();

		private ISkipSettings cachedSportResourceItemSkipSettings;
		/// <summary>
		/// Built from balance data on first access and reused after that.
		/// </summary>
		public ISkipSettings SportResourceItemSkipSettings =>
			cachedSportResourceItemSkipSettings ??
			(cachedSportResourceItemSkipSettings = new BalanceDataSkipSettings(DataTables.instance.balanceData.Shop.sportResourceItemSkipSettings));

		public void AddFloor(FloorShopItem item)
		{
			// Duplicates are ignored, and a save is scheduled only when the id is new.
			if (!saveModel.PurchasedFloors.Exists(i => i == item.Id))
			{
				saveModel.PurchasedFloors.Add(item.Id);
				ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			}
		}

		public void AddWall(WallShopItem item)
		{
			if (!saveModel.PurchasedWalls.Exists(i => i == item.Id))
			{
				saveModel.PurchasedWalls.Add(item.Id);
				ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
			}
		}


		public void PrepareShops()
		{
			foreach (var shop in shops)
			{
				// Injection comes first so each shop has its dependencies before Prepare reads the
				// save model.
				Binder.injector.Inject(shop, false);
				shop.Prepare(this.saveModel);
			}
		}


		// =============================
		// ============ SaveModel ================

		private ShopSaveModel saveModel;

		// =============================
		// ============ LogicComponent ================
		protected override void Start()
		{
			base.Start();

			LevelUpSignal?.AddListener(OnLevelUp);
			StaticEvent<Achievements.BuySportResource.Delegate, SportResourceShopItem>.Event += OnBuySportResourceEvent;
		}

		protected override void CleanUp()
		{
			base.CleanUp();

			LevelUpSignal?.RemoveListener(OnLevelUp);
			StaticEvent<Achievements.BuySportResource.Delegate, SportResourceShopItem>.Event -= OnBuySportResourceEvent;
		}

		private void OnLevelUp(int lvl)
		{
			DetectNewItems();
		}

		private void DetectNewItems()
		{
			int currentLevel = this.PlayerProfile.level;
			// Only items whose price unlocks at exactly the current level count; items without a
			// price are skipped.
			foreach (var item in DefaultShop.GetItems<ShopItem>().Where(item => item.Price != null && item.Price.Level == currentLevel))
			{
				NewItemType type;
				type.id = item.Id;
				type.category = item.Type;
				// Bank, sport resource and sport equipment items are never flagged as new.
				if (type.category == ShopItemType.Bank ||
					type.category == ShopItemType.SportResources ||
					type.category == ShopItemType.SportEquipment)
				{
					continue;
				}
				saveModel.NewItems.Add(type);
			}

			// The count is broadcast even when nothing was added.
			NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
		}


		// =============================
		// ============ Shop functionality ================
		public List<NewItemType> GetNew()
		{
			// Returns the saved list itself, so changes made by the caller go into the next save.
			return saveModel.NewItems;
		}

		public void MarkNewItemsAsSeen(ShopItemType category, params int[] ids)
		{
			// With no ids, every new item of the category is removed; otherwise only items of that
			// category whose id is listed. Example: a category with ids 3 and 7 removes just those
			// two entries of that category.
			var removedCount = saveModel.NewItems.RemoveAll(x =>
			{
				if (ids == null || ids.Length == 0)
				{
					return x.category == category;
				}

				return x.category == category && ids.Contains(x.id);
			});
			// Nothing is saved or broadcast when no entry matched.
			if (removedCount > 0)
			{
				ScheduleSave(ScheduledSaveType.SaveSoon);
				NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
			}
		}

		public bool IsOwned(FloorShopItem item)
		{
			return saveModel.PurchasedFloors.Exists(i => i == item.Id);
		}

		public bool IsOwned(WallShopItem item)
		{
			return saveModel.PurchasedWalls.Exists(i => i == item.Id);
		}


		public TimerFloat GetTimerForItem(SportResourceShopItem item)
		{
			TimerFloat timer;
			// A timer that has run out is removed here, so null means there is no timer or it has
			// finished.
			if (saveModel.Timers.TryGetValue(item.StorableType.Id, out timer))
			{
				if (timer.SecondsToFinish > 0)
				{
					return timer;
				}

				saveModel.Timers.Remove(item.StorableType.Id);
			}

			return null;
		}

		public void RemoveTimerForItem(SportResourceShopItem item)
		{
			if (saveModel.Timers.ContainsKey(item.StorableType.Id))
			{
				saveModel.Timers.Remove(item.StorableType.Id);
			}
			else
			{
				Debug.LogError("Can't remove timer");
			}
		}

		// =============================
		// ============ Serialization ================

		public void OnPreLoad()
		{
		}

		public void OnLoaded(bool success)
		{
		}

		public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{
			// Each timer receives the seconds elapsed since the save, so cooldowns keep running
			// while the game is closed.
			if (saveModel.Timers != null)
			foreach (var v in saveModel.Timers)
			{
				v.Value.FastForward(((float)timePassedSinceSave.TotalSeconds));
			}
			
			// Items of the Interior category, which nothing marks as seen any more, are dropped from
			// the new list on every load.
			saveModel.NewItems = saveModel.NewItems.Where(type => type.category != ShopItemType.Interior).ToList();
			NewItemsCountUpdated.Dispatch(saveModel.NewItems.Count);
		}

		public void OnLoadSkipped()
		{
			// A fresh model replaces any earlier state, and the owned ids 0 then make IsOwned true
			// for that floor and wall from the first start.
			InitDefaultData();
			//select default floor and walls
			saveModel.PurchasedFloors.Add(0);
			saveModel.PurchasedWalls.Add(0);
		}

		public void InitDefaultData()
		{
			saveModel = new ShopSaveModel();
		}

		public ShopSaveModel Serialize()
		{
			return saveModel;
		}

		public bool Deserialize(ShopSaveModel obj)
		{
			saveModel = obj;
			return true;
		}

		/// <summary>
		/// Reached through the static BuySportResource event that Start subscribes to.
		/// </summary>
		private void OnBuySportResourceEvent(SportResourceShopItem item)
		{
			AddTimerForItem(item);
		}

		private void AddTimerForItem(SportResourceShopItem item)
		{
			// A resource keeps only one timer; a second purchase while it runs is logged and
			// leaves the timer unchanged.
			if (saveModel.Timers.ContainsKey(item.StorableType.Id))
			{
				Debug.LogError("Can't add timer second time");
			}
			else
			{
				var sportResources = DataTables.instance.sportResources;
				float time = 0;
				// The loop does not stop at a match, so the last matching entry sets the duration.
				// No match, or a zero duration, falls back to 60 seconds.
				foreach (var sportResource in sportResources)
				{
					if (sportResource.Id == item.StorableType)
						time = sportResource.UnlockTimeSeconds;
				}

				if (time == 0)
				{
					time = 60f;
				}

				var timer = new TimerFloat(time);
				saveModel.Timers.Add(item.StorableType.Id, timer);
			}
		}
	}
}
