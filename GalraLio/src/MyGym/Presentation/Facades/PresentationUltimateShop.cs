/*
 * Connects the shop screens to LogicUltimateShop: it opens the shop for locked sport equipment,
 * forwards rewarded-ad requests to the logic, and drives the promo-purchase popup. Start must run
 * to wire the equipment events, the HUD promo button, the promo buy button and the shop-close
 * callback. The promo flow begins when the user closes the shop while a promo is enabled and not
 * yet shown. The popup then appears once the shop window has actually closed, and its buy button
 * purchases the promo's new-price product through the injected bank shop.
 */
using System;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.IAP;
using GalraLio.MyGym.Logic.Shop;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;

namespace GalraLio.MyGym.Presentation.Facades
{
    public class PresentationUltimateShop : BasePresenter<PresentationUltimateShop, LogicUltimateShop>, IShopInteractionProvider
	{
		[Inject]
		public IShopPurchaseProtocol<BankShopItem> BankShop { get; set; }

		#region Overrides of BasePresenter

		protected override void Start()
		{
			base.Start();
			equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
			equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
			
			gui.hud.Get<PromoHudButton>().Clicked += OnPromoPurchaseClick;
			gui.promo.buyBtn.onClick.AddListener(OnPromoPurchaseBuyClick);
			gui.xshop.OnClosedByUserClick_Callback = OnHideShopWindowByUserClick;
		}

		private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo)
		{
			// Only locked sport equipment opens the shop, pre-set to the sport equipment category.
			if (equipmentInfo.estateType.itemType != EstateType.Subtype.Sport || !equipmentInfo.isLocked)
				return;
			
			WindowWithOptionsRequestSignal.Dispatch(new View.UI.WindowTypes.XShop(), new ShopWindowOptions
			{
				Category = GalraLio.MyGym.View.UI.Windows.ShopItemType.SportEquipment
			});
		}

		private void OnEquipmentDeselected(int id)
		{
			if(!(gui.windows.GetCurrentType() is View.UI.WindowTypes.VisitorQuests) 
				&& !(gui.windows.GetCurrentType() is View.UI.WindowTypes.SportsmansList) 
				&& !logic.IsClubInEditMode)
			{
			}
		}
		#endregion


		#region IShopInteractionProvider

		bool IShopInteractionProvider.IsRewardedVideoAvailable ()
		{
			return logic.IsRewardedVideoAvailable(false);
		}

		bool IShopInteractionProvider.IsRewardedVideoAvailable(string placement)
		{
			return logic.IsRewardedVideoAvailable(placement, false);
		}

		bool IShopInteractionProvider.IsRewardedVideoAvailableForTV ()
		{
			return logic.IsRewardedVideoAvailableForTV();
		}

		bool IShopInteractionProvider.ShowRewardedAd(Action<bool, Cost> callback, string placement) {
			return logic.ShowRewardedAd(callback, placement);
		}

		bool IShopInteractionProvider.ShowRewardedAd(Action<bool> callback, string placement)
		{
			return logic.ShowRewardedAd(callback, placement);
		}

		/// <summary>
		/// Shows the reward confirmation before raising the WatchAd achievement event.
		/// </summary>
		void IShopInteractionProvider.ConfirmAdReward(Cost reward) {
			OnAdsShowFinished(true, reward);
			StaticEvent<GalraLio.MyGym.Logic.Achievements.WatchAd.Delegate>.Send();
		}

		private void OnAdsShowFinished(bool result, Cost reward)
		{
			// Confirm and cancel both call ConfirmRewardedAd, so dismissing the window still
			// grants the reward; a false result or a null reward shows nothing.
			if (result && reward != null)
			{
				gui.confirmWnd.OnAdReward(reward.value);
				gui.confirmWnd.OnConfirm = () => logic.ConfirmRewardedAd(reward);
				gui.confirmWnd.OnCancel = () => logic.ConfirmRewardedAd(reward);
            }
		}
		#endregion
		private void OnPromoPurchaseClick() {
			ShowCurPromo();
		}
		private void OnPromoPurchaseBuyClick() {
			// The popup is hidden whether or not a purchase was started.
			if (logic.IsPromoPurchaseEnable) {
				PromoPurchases data = DataTables.instance.promoPurchases[logic.CurrentPromoId];
				BankShop.BuyIAP(data.newPriceId);
			}
			gui.promo.Hide();
		}
		


		protected override UIBaseView GetView() {
			return null; 
		}
		private void OnHideShopWindowByUserClick () {
			if (logic.IsPromoPurchaseEnable && !logic.PromoPurchaseWasShow) {
				// The promo is not shown here; a handler is subscribed so it appears after the
				// shop has closed.
				gui.windows.OnWindowCloseEvent += OnShopWindowsClosed;
				
			}
		}
		private void OnShopWindowsClosed (View.UI.WindowType type) {
			UnityEngine.Debug.Log("Shop window close!");
			// Unsubscribing first makes the handler run at most once per subscription, even when
			// the window that closed is not the shop.
			gui.windows.OnWindowCloseEvent -= OnShopWindowsClosed;
			if (!(type is View.UI.WindowTypes.XShop)) {
				return;
			}
			// During a tutorial the promo is skipped and InitPromoPurchase is not called.
			if (logic.isAnyTutorialRunning) {
				return;
			}
			UnityEngine.Debug.Log("Promo time");
			ShowCurPromo();
			logic.InitPromoPurchase();
			
			
			
		}
		private void ShowCurPromo () {
			if (logic.IsPromoPurchaseEnable) {
				// Guards the index into promoPurchases; an id at or past its length is logged and
				// nothing is shown.
				if (logic.CurrentPromoId >= DataTables.instance.promoPurchases.Length) {
					UnityEngine.Debug.LogError("Error logic.currentPromoId");
					return;
				}
				PromoPurchases data = DataTables.instance.promoPurchases[logic.CurrentPromoId];
				IAPEntryData oldPrice;
				IAPEntryData newPrice;
				// The popup needs both price entries in iapEntries and a bank shop item for the
				// new price that has BankData; otherwise only a log line is written.
				if (DataTables.instance.iapEntries.TryGetValue(data.oldPriceId,out oldPrice) && DataTables.instance.iapEntries.TryGetValue(data.newPriceId,out newPrice)) {
					BankShopItem item = logic.FindShopItemByIAPProductId(data.newPriceId);
					if (item != null && item.BankData != null) {

						gui.promo.Show();
						gui.promo.Setup(	data, 
							oldPrice.defaultCost,
							newPrice.defaultCost,
							item.BankData.coins,
							item.BankData.bucks,
							() => {
								// The countdown reads the promo timer on every call and shows zero
								// when there is no timer.
								TimerFloat a_timer = logic.GetTimerForPromoPurchase();
								if (a_timer == null) {
									return TimeSpan.Zero;
								}
								return a_timer.timeSpan;
							}
						);
					}
					else {
						UnityEngine.Debug.Log("No shop item!");
					}
				}else {
					UnityEngine.Debug.Log("some shit");
				}
			}
			else {
				UnityEngine.Debug.Log("promo not enabled");
			}
		}

		/// <summary>
		/// Requests a HUD refresh after an in-app purchase.
		/// </summary>
		public void OnPurchaseIAP() {
			gui.hud.RequestUpdateHUD();
		}
	}
}
