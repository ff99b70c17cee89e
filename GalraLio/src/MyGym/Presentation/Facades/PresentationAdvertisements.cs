/*
 * A presenter with no view of its own that passes the ads interaction calls through to its
 * advertisements logic. It also opens the shop on the sport equipment category when a locked sport
 * item is selected. Confirming an ad reward shows the reward in the confirm window, wires both of
 * its buttons to the same logic confirmation, and sends the watch-ad static event.
 */
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.Util;

namespace GalraLio.MyGym.Presentation.Facades
{
	public class PresentationAdvertisements : BasePresenter<PresentationAdvertisements, Logic.Shop.Facade.LogicAdvertisements>, IAdsInteractionProvider
	{
		protected override void Start()
		{
			base.Start();
			equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
		}

		void OnEquipmentSelected(int id, Data.Estate.Info.IEquipmentInfo equipmentInfo)
		{
			// Anything that is not both Sport subtype and locked is ignored.
			if (equipmentInfo.estateType.itemType != Data.Estate.EstateType.Subtype.Sport || !equipmentInfo.isLocked)
				return;

			WindowWithOptionsRequest.Dispatch(WindowTypes.Shop, new ShopWindowOptions { Category = ShopItemType.SportEquipment });
		}

		bool IAdsInteractionProvider.IsRewardedVideoAvailable(string placement)
		{
			return logic.IsRewardedVideoAvailable(placement, false);
		}

		bool IAdsInteractionProvider.ShowRewardedVideo(System.Action<bool, Cost> callback, string placement)
		{
			return logic.ShowRewardedVideo(callback, placement);
		}

		bool IAdsInteractionProvider.ShowRewardedVideo(System.Action<bool> callback, string placement)
		{
			return logic.ShowRewardedVideo(callback, placement);
		}

		void IAdsInteractionProvider.RequestRewardedVideo()
		{
			logic.RequestRewardedVideo();
		}

		void IAdsInteractionProvider.ConfirmAdReward(Cost reward)
		{ 
			OnAdsShowFinished(true, reward);
			StaticEvent<Logic.Achievements.WatchAd.Delegate>.Send();
		}

		void OnAdsShowFinished(bool result, Cost reward)
		{
			// Nothing is shown or wired when the reward is null.
			if (result && reward != null) {
				gui.confirmWnd.OnAdReward(reward.value);
				// Confirm and cancel both lead to the same ConfirmRewardedAd call, so either
				// choice confirms the reward.
				gui.confirmWnd.OnConfirm = () => {
					logic.ConfirmRewardedAd(reward);
				};
				gui.confirmWnd.OnCancel = () => {
					logic.ConfirmRewardedAd(reward);
				};
			}
		}

		protected override UIBaseView GetView()
		{
			return null;
		}
	}
}
