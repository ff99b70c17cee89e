/*
 * Connects the UI to the rewarded-video ad logic, and opens the sport equipment shop when a locked
 * sport item is tapped. The interface members pass straight through to the logic object. The one
 * exception is ConfirmAdReward, which opens the confirm window for the reward and then sends the
 * watch-ad achievement event. Start subscribes to equipment selection, so every tap goes through
 * OnEquipmentSelected, which does its own filtering.
 */
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Logic.Shop.Facade;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Presentation.Facades {
    public class PresentationAdvertisements : BasePresenter<PresentationAdvertisements, LogicAdvertisements>, IAdsInteractionProvider {
        protected override void Start() {
            base.Start();
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo) {
            // Only locked sport equipment continues past here. Unlocked sport items and items of
            // any other subtype return with no effect.
            if (equipmentInfo.estateType.itemType != EstateType.Subtype.Sport || !equipmentInfo.isLocked) {
                return;
            }
            
            // Opens the shop on the SportEquipment category, where the locked item can be
            // obtained.
            WindowWithOptionsRequest.Dispatch(new WindowTypes.XShop(), new ShopWindowOptions{Category = ShopItemType.SportEquipment});

        }

        bool IAdsInteractionProvider.IsRewardedVideoAvailable(string placement) {
            // Always passes false as the second flag; callers cannot set it.
            return logic.IsRewardedVideoAvailable(placement,false);
        }

        bool IAdsInteractionProvider.ShowRewardedVideo(System.Action<bool, Cost> callback, string placement){
            return logic.ShowRewardedVideo(callback, placement);
        }

        bool IAdsInteractionProvider.ShowRewardedVideo(System.Action<bool> callback, string placement) {
            return logic.ShowRewardedVideo(callback, placement);
        }
        
        void IAdsInteractionProvider.RequestRewardedVideo() {
            logic.RequestRewardedVideo();
        }

        void IAdsInteractionProvider.ConfirmAdReward(Cost reward) {
            // Treats the reward as a success, so the confirm window opens unless the reward is
            // null.
            OnAdsShowFinished(true, reward);
            
            // Sent after the window is set up, and sent even when a null reward meant no window
            // was shown.
            EventSystem.StaticEvent<Logic.Achievements.WatchAd.Delegate>.Send();
        }

        private void OnAdsShowFinished(bool result, Cost reward) {
            // A failed show, or one with no reward, opens nothing and never calls
            // ConfirmRewardedAd.
            if (result && reward != null) {
                gui.confirmWnd.OnAdReward(reward.value);
                // Confirm and cancel both call ConfirmRewardedAd, so the reward is credited
                // however the window is closed.
                gui.confirmWnd.OnConfirm = () => {
                    logic.ConfirmRewardedAd(reward);
                };
                gui.confirmWnd.OnCancel = () => {
                    logic.ConfirmRewardedAd(reward);
                };
            }
        }

        protected override UIBaseView GetView() {
            // Returns null because this presenter has no window of its own.
            return null;
        }
    }
}
