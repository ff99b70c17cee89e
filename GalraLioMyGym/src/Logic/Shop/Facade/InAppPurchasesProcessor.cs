/*
 * Runs real-money purchases of in-app shop items and keeps a saved history of the completed ones.
 * A purchase takes two steps: InitPreview holds one pending item, and ConfirmPurchase sends that
 * item's product id to the store. CancelPurchase drops the pending item instead.
 * ProcessInAppPurchase takes a store Product, grants the matching item through the player profile,
 * and records it in the history only after the grant succeeds. Start makes this component the
 * store's purchase processor, and CleanUp clears that link. The size of the history also decides
 * which shop ShoppingProvider.InAppShop returns, so the first recorded purchase moves item lookups
 * from the one-time-offer shop to the default shop.
 */
namespace GalraLio.MyGym.Logic.Shop.Facade
{
	using MyGym.Core.Advertisements;
	using MyGym.Core.IAP;
	using MyGym.Data;
	using MyGym.Data.Estate;
	using MyGym.Logic.Core.Saves.Data.Components;
	using MyGym.Logic.FacadesBase;
	using MyGym.Logic.PlayerProfile;
	using MyGym.Logic.Serialization;
	using MyGym.Logic.Shop.Items;
	using MyGym.View.UI;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using UnityEngine;
	using UnityEngine.Purchasing;
	using Debug = GalraLio.Debug;

	public class InAppPurchasesProcessor : LogicComponent, IPersistent<PurchasesSaveModel>, IShopPurchaseProtocol<InAppItem>, IPurchaseProcessor
	{
		/// <summary>
		/// Saved state. Deserialize replaces the whole object, while ReinitPersistentData creates
		/// it only when it is missing.
		/// </summary>
		public PurchasesSaveModel persistentData;
		public FakeStoreUIMode FakeStoreUiMode = FakeStoreUIMode.DeveloperUser;

		[Inject] public IPlayerProfileManager PlayerProfile { get; set; }
		[Inject] public IIapStore IapStore { get; set; }
		[Inject] public IModalConfirmWindow ModalConfirmWindow { get; set; }
		[Inject] public ShoppingProvider ShoppingProvider { get; set; }

		public Priority LoadPriority => Priority.Simple;

		/// <summary>
		/// Set only after the fake store UI mode has reached a non-null store, so TryInit keeps
		/// retrying on later calls until that happens.
		/// </summary>
		private bool iapInitialized;

		/// <summary>
		/// At most one item waits between InitPreview and ConfirmPurchase or CancelPurchase; null
		/// means nothing is pending.
		/// </summary>
		private InAppItem pendingBankItem = null;
		InAppItem IShopPurchaseProtocol<InAppItem>.ItemToBuy => pendingBankItem;

		protected override void PreStart()
		{
			base.PreStart();
			// Ensures a model with an empty history exists before any load or purchase touches it.
			ReinitPersistentData();
		}

		protected override void Start()
		{
			base.Start();
			IapStore.PurchaseProcessor = this;
		}

		protected override void CleanUp()
		{
			base.CleanUp();
			IapStore.PurchaseProcessor = null;
		}

		/// <summary>
		/// Searches the default shop's equipment items for the given estate and returns null when
		/// none matches.
		/// </summary>
		public EstateShopItem FindShopItemForEstateType(EstateType estateType)
		{
			List<EquipShopItem> items = ShoppingProvider.DefaultShop.GetItems<EquipShopItem>();
			return items.FirstOrDefault(shopItem => shopItem.Estate == estateType);
		}

		private void TryInit()
		{
			if (!iapInitialized)
			{
				if (IapStore != null)
				{
					IapStore.SetFakeStoreUiMode(FakeStoreUiMode);
					iapInitialized = true;
				}
			}
		}

		/// <summary>
		/// An existing history list is emptied rather than replaced, so anything still holding that
		/// list sees it cleared. A new list starts with room for 32 entries.
		/// </summary>
		private void ReinitPersistentData()
		{
			if (persistentData == null)
			{
				persistentData = new PurchasesSaveModel();
			}

			if (persistentData.PurchaseHistory == null)
			{
				persistentData.PurchaseHistory = new List<PurchaseHistoryItem>(32);
			}
			else
			{
				persistentData.PurchaseHistory.Clear();
			}
		}

		bool IShopPurchaseProtocol<InAppItem>.InitPreview(InAppItem item, Action<bool> OnFinishedPreview)
		{
			TryInit();

			// Refuses a second preview while one is pending, and also refuses when the store is
			// missing or not yet initialized.
			if (pendingBankItem == null && IapStore != null && IapStore.IsInitialized)
			{
				pendingBankItem = item;
				return true;
			}
			else
				return false;
		}

		bool IShopPurchaseProtocol<InAppItem>.ConfirmPurchase()
		{
			TryInit();

			if (pendingBankItem != null && IapStore != null)
			{
				// The pending slot is cleared before the store call, so a failed request leaves
				// nothing pending; the return value is the store's answer for starting the
				// request.
				InAppItem item = pendingBankItem;
				pendingBankItem = null;
				return IapStore.InitiatePurchaseRequest(item.InAppId, null);
			}
			else
			{
				pendingBankItem = null;
				return false;
			}
		}

		void IShopPurchaseProtocol<InAppItem>.CancelPurchase()
		{
			pendingBankItem = null;
		}

		void IShopPurchaseProtocol<InAppItem>.RestoreOwnedItem(InAppItem item)
		{
			Debug.LogError("IMPOSIBRU : IShopPurchaseProtocol.RestoreOwnedItem you can't call this method.");
		}

		public void InitDefaultData()
		{
			ReinitPersistentData();
		}

		public bool Deserialize(PurchasesSaveModel obj)
		{
			persistentData = obj;
			return true;
		}

		public PurchasesSaveModel Serialize()
		{
			return persistentData;
		}

		public void OnPreLoad()
		{
			ReinitPersistentData();
		}

		public void OnLoaded(bool success)
		{
			// After a failed load the history is reset. After a successful load only a missing
			// list is replaced, so the loaded entries are kept.
			if (!success)
			{
				ReinitPersistentData();
			}
			else
			{
				if (persistentData.PurchaseHistory == null)
				{
					persistentData.PurchaseHistory = new List<PurchaseHistoryItem>(32);
				}
			}
		}

		public void OnPostLoad(TimeSpan timePassedSinceSave, DateTime loadTimeUTC)
		{

		}

		public void OnLoadSkipped()
		{

		}

		public InAppItem FindBankShopItemByIapProductId(string iapProductId)
		{
			// Looks in InAppShop, which is the one-time-offer shop until the history holds a
			// purchase and the default shop after that.
			return ShoppingProvider.InAppShop.GetItems<InAppItem>().FirstOrDefault(shopItem => shopItem.InAppId == iapProductId);
		}
		public async Task<bool> ProcessInAppPurchase(Product product, string storeId)
		{
			var shopItem = FindBankShopItemByIapProductId(product.definition.id);

			Debug.Log($"LogicShop: Purchase completed. IAP Product ID: {product.definition.id}, Item: {shopItem?.Id ?? -1} ({shopItem?.Name ?? "?"}).");

			if (shopItem == null)
			{
				Debug.LogError($"Shop item is null! {product.definition.id}");
				return false;
			}

			// Nothing is recorded unless the profile reports that the transaction succeeded; on a
			// false result the method returns false without saving.
			if (await PlayerProfile.PurchaseInAppTransactionAsync(shopItem))
			{
				try
				{
					// A product with no table entry leaves iapEntry null, so the recorded amount
					// spent is 0.
					DataTables.instance.iapEntries.TryGetValue(product.definition.id, out var iapEntry);

					// Add to history
					PurchaseHistoryItem purchaseHistoryItem = new PurchaseHistoryItem(
						product.definition.id,
						DateTime.UtcNow,
						product.transactionID ?? string.Empty,
						Application.version,
						moneySpent: iapEntry?.defaultCost ?? 0m,
						platform: Application.platform.ToString(),
						store: storeId);

					persistentData.PurchaseHistory.Add(purchaseHistoryItem);
					shopItem.OnItemBought(product);

					// The ad and analytics counts are updated only while an Advertisements
					// instance exists, and both receive the full history size.
					if (Advertisements.instance != null)
					{
						Advertisements.instance.SetupInAppsCount(persistentData.PurchaseHistory.Count);
						Analytics.SetInAppsCount(persistentData.PurchaseHistory.Count);
					}

					ScheduleSave(ScheduledSaveType.SaveOnThisFrame);
				}
				catch (Exception e)
				{
					// Failures here are only logged. The item has already been granted, so the
					// method still returns true.
					Debug.LogWarning($"Got exception in post-processing purchase (non-critical part):\n {e}");
				}

				// Repeated outside the try so the grant is saved even when post-processing threw
				// before reaching the first call.
				ScheduleSave(ScheduledSaveType.SaveOnThisFrame);

				return true;
			}
			else
			{
				return false;
			}

		}
	}
}
