/*
 * Puts level gates and game-specific hooks in front of the shared Advertisements instance.
 * Rewarded videos require the configured start level, and TV box placements require a separate
 * level. Interstitials require their own start level, and showing one is attempted after daily
 * activity completion, achievement claims and at start-up in sessions after the first. Showing a
 * rewarded video raises Game.NoReloadAfterPause until the ad callback runs, and the reward comes
 * back as a Cost that ConfirmRewardedAd grants through the player profile.
 */
using System;
using GalraLio.MyGym.Core.Advertisement;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Player.Wallet;
using GalraLio.MyGym.Presentation.Facades;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class LogicAdvertisements : LogicComponent<PresentationAdvertisements, LogicAdvertisements>
    {
        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        [Inject]
        public LevelUpSignal LevelUpSignal { get; set; }

        [Inject]
        public IWallet Wallet { get; set; }

        [Inject]
        public Game Game { get; set; }

        [Inject]
        public AchievementClaimed AchievementClaimed { get; set; }

        protected override void Start()
        {
            base.Start();
            LevelUpSignal?.AddListener(OnLevelUp);
            // On the first game session (count 0) this only preloads an interstitial, subject to
            // the level gate. On later sessions it tries to show one for the FriendVisit
            // placement.
            if (Game.GameStateGameCount == 0)
                RequestInterstitial();
            else
                RequestShowInterstitial("FriendVisit");

            CompleteDailyActivity.Event += OnCompleteDailyActivityEvent;
            AchievementClaimed.AddListener(OnAchievementClaimedSignal);
        }

        /// <summary>
        /// Undoes each subscription made in Start, so no handler fires after teardown.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            LevelUpSignal?.RemoveListener(OnLevelUp);
            CompleteDailyActivity.Event -= OnCompleteDailyActivityEvent;
            AchievementClaimed.RemoveListener(OnAchievementClaimedSignal);
        }

        /// <summary>
        /// The threshold check uses the profile level. Because it tests equality, the interstitial
        /// preload happens only on the level-up that reaches interstitialsStartLevel; later loads
        /// go through RequestInterstitial.
        /// </summary>
        private void OnLevelUp(int lvl)
        {
            Advertisements.instance.RequestRewardedVideo();
            if (PlayerProfile.level == DataTables.instance.balanceData.Advertisement.interstitialsStartLevel)
                Advertisements.instance.RequestInterstitial();
        }

        public bool IsRewardedVideoAvailable(string placement, bool noLimits = false)
        {
            // The TV box placement has an extra gate. For example, with enableOnTVLevel 10 and
            // startLevel 3, a level 5 player can see other placements but not the TV box.
            if (placement == DataTables.instance.balanceData.Advertisement.placementTVBox &&
                PlayerProfile.level < DataTables.instance.balanceData.Advertisement.enableOnTVLevel)
            {
                return false;
            }

            return PlayerProfile.level >= DataTables.instance.balanceData.Advertisement.startLevel &&
                   Advertisements.instance.IsRewardedVideoAvailable(placement, noLimits);
        }

        public void RequestRewardedVideo()
        {
            Advertisements.instance.RequestRewardedVideo();
        }

        /// <summary>
        /// The callback runs only when the ad result reports a currency name. It receives whether
        /// the video finished, plus the reward as a Cost.
        /// </summary>
        public bool ShowRewardedVideo(Action<bool, Data.Cost> callback, string placement)
        {
            // The flag is raised before the show call and lowered in the ad callback, or right
            // away below if nothing was shown.
            Game.NoReloadAfterPause = true;
            var isAvailable = Advertisements.instance.ShowRewardedVideo((result, count, currencyName) =>
            {
                Game.NoReloadAfterPause = false;

                if (currencyName != null)
                {
                    // The currency name is mapped by substring. A name containing FitBucks gives
                    // BucksOnly and one containing Coins gives CoinsOnly; any other name also
                    // falls back to BucksOnly.
                    var costType =
                        currencyName.Contains("FitBucks")
                            ? Data.Cost.CostType.BucksOnly
                            : currencyName.Contains("Coins")
                                ? Data.Cost.CostType.CoinsOnly
                                : Data.Cost.CostType.BucksOnly;
                    callback(result == ShowResult.Finished,
                        new Data.Cost(costType, count));
                }
            }, placement);

            // Analytics are sent only when a video was actually shown.
            if (isAvailable)
            {
                SendRewardedVideoAnalytics(placement);
            }
            else
            {
                Game.NoReloadAfterPause = false;
            }

            return isAvailable;
        }

        /// <summary>
        /// Same flow as the overload above, but the callback always fires with only the finished
        /// flag and ignores the reward data.
        /// </summary>
        public bool ShowRewardedVideo(Action<bool> callback, string placement)
        {
            Game.NoReloadAfterPause = true;
            var isAvailable = Advertisements.instance.ShowRewardedVideo((result, count, currencyName) =>
            {
                Game.NoReloadAfterPause = false;
                callback(result == ShowResult.Finished);
            }, placement);

            if (isAvailable)
            {
                SendRewardedVideoAnalytics(placement);
            }
            else
            {
                Game.NoReloadAfterPause = false;
            }

            return isAvailable;
        }


        /// <summary>
        /// Below the interstitial start level this silently does nothing.
        /// </summary>
        public void RequestInterstitial()
        {
            if (PlayerProfile.level >= DataTables.instance.balanceData.Advertisement.interstitialsStartLevel)
                Advertisements.instance.RequestInterstitial();
        }


        public bool IsInterstitialAvailable(string placement)
        {
            return PlayerProfile.level >= DataTables.instance.balanceData.Advertisement.interstitialsStartLevel &&
                   Advertisements.instance.IsInterstitialAvailable(placement);
        }


        /// <summary>
        /// Returns true only when the player is at or above the interstitial start level and the ad
        /// instance reports that it showed the ad.
        /// </summary>
        public bool RequestShowInterstitial(string placement)
        {
            if (PlayerProfile.level <
                DataTables.instance.balanceData.Advertisement.interstitialsStartLevel)
                return false;
            if (Advertisements.instance.ShowInterstitial(placement))
                return true;
            return false;
        }

        /// <summary>
        /// A reward of type None grants nothing and only logs a warning.
        /// </summary>
        public void ConfirmRewardedAd(Data.Cost reward)
        {
            if (reward.type != Data.Cost.CostType.None)
                PlayerProfile.AddPriceAsReward(reward.ToItemPrice(),
                    new MoneyInfo("RewardedVideo", "RewardedVideo"));
            else
                UnityEngine.Debug.LogWarning(
                    "LogicShop:ConfirmRewardedAd: trying to claim reward for advertisement without it being set to something.");
        }

        private void SendRewardedVideoAnalytics(string placement)
        {
            // The Ad Source parameter is added only for a non-null placement. Otherwise the event
            // carries just the level and the current FitBucks balance.
            var eventParams = placement == null ? new[]
            {
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks))
            } : new[]
            {
                new GameEventParam("Level", PlayerProfile.level),
                new GameEventParam("Current FitBucks", Wallet.GetAmountOf(CurrencyType.FitBucks)),
                new GameEventParam("Ad Source", placement)
            };

            Analytics.GameEvent("Watch VideoAd", eventParams);
        }

        private void OnCompleteDailyActivityEvent()
        {
            RequestShowInterstitial("DailyQuestClaim");
        }

        private void OnAchievementClaimedSignal()
        {
            RequestShowInterstitial("AchievementClaim");
        }
    }
}
