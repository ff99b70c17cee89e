using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Advertisements.Networks;
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.Advertisements;

namespace GalraLio.MyGym.Core.Advertisements
{
    /// <summary>
    /// The game's ad manager, living across scene loads: it holds the ad networks, forwards their
    /// events and keeps the rewarded-video view limit. The limit comes from
    /// RewardedVideoGlobalsConfig: below EndOfPeriodOneLevel the player may watch
    /// ViewsForPeriodOne videos every ResetTimeForPeriodOne seconds, from that level on
    /// ViewsForPeriodTwo every ResetTimeForPeriodTwo seconds; players who made an in-app purchase
    /// get the _payers counts. The count and the time left of the current period are kept in
    /// data, which the player profile saves.
    /// </summary>
    public class Advertisements : MonoBehaviour
    {
        public static Advertisements instance { get; private set; }

        public event OnRewardedVideoAvailable onRewardedVideoAvailable;
        public event OnRewardedVideoWatched onRewardedVideoWatched;

        /// <summary>Raised when rewarded videos become allowed or stop being allowed.</summary>
        public event Action UpdateAdverticementEnabled_Callback;

        public AdvertisementsData data { get; private set; } = new AdvertisementsData();

        private readonly List<IPromoAdsNetwork> networks = new List<IPromoAdsNetwork>();

        /// <summary>The ad networks, which the context injects before Init.</summary>
        public IEnumerable<IPromoAdsNetwork> Networks
        {
            get { return networks; }
        }

        private bool initialized;
        private int level;
        private int inAppsCount;

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
            networks.Add(new UnityAdsScript());
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Starts the networks with the saved view-limit state; canUsePersonalData is the player's
        /// consent to personalised ads.
        /// </summary>
        public void Init(AdvertisementsData savedData, bool canUsePersonalData)
        {
            data = savedData ?? new AdvertisementsData();
            if (!initialized)
            {
                foreach (var network in networks)
                {
                    network.onRewardedVideoAvailable += OnNetworkRewardedVideoAvailable;
                    network.onRewardedVideoWatched += OnNetworkRewardedVideoWatched;
                }
            }

            foreach (var network in networks)
            {
                network.SetupCurLevel(level);
                network.SetupInAppsCount(inAppsCount);
                network.Init(canUsePersonalData);
            }

            initialized = true;
            UpdateAdverticementEnabled_Callback?.Invoke();
        }

        public void SetupCurLevel(int level)
        {
            this.level = level;
            foreach (var network in networks)
            {
                network.SetupCurLevel(level);
            }
        }

        public void SetupInAppsCount(int count)
        {
            inAppsCount = count;
            foreach (var network in networks)
            {
                network.SetupInAppsCount(count);
            }
        }

        private void Update()
        {
            if (!initialized)
            {
                return;
            }

            data.SpendTime(UnityEngine.Time.unscaledDeltaTime);
            if (data.curPeriodTimeLeft <= 0f)
            {
                // A new period: the views are counted again from zero.
                bool wasLimited = LimitReached;
                data.curPeriodTimeLeft = PeriodSeconds;
                data.videoWatchedCount = 0;
                if (wasLimited)
                {
                    UpdateAdverticementEnabled_Callback?.Invoke();
                }
            }

            foreach (var network in networks)
            {
                network.UpdateAds();
            }
        }

        private bool IsInPeriodOne
        {
            get { return level < DataTables.instance.RewardedVideoGlobalsConfig.EndOfPeriodOneLevel; }
        }

        private float PeriodSeconds
        {
            get
            {
                var config = DataTables.instance.RewardedVideoGlobalsConfig;
                return IsInPeriodOne ? config.ResetTimeForPeriodOne : config.ResetTimeForPeriodTwo;
            }
        }

        private int ViewsForPeriod
        {
            get
            {
                var config = DataTables.instance.RewardedVideoGlobalsConfig;
                bool payer = inAppsCount > 0;
                if (IsInPeriodOne)
                {
                    return payer ? config.ViewsForPeriodOnePayers : config.ViewsForPeriodOne;
                }
                return payer ? config.ViewsForPeriodTwoPayers : config.ViewsForPeriodTwo;
            }
        }

        private bool LimitReached => data.videoWatchedCount >= ViewsForPeriod;

        public void RequestRewardedVideo()
        {
            foreach (var network in networks)
            {
                network.RequestRewardedVideo();
            }
        }

        /// <summary>
        /// noLimits ignores the views left in the current period.
        /// </summary>
        public bool IsRewardedVideoAvailable(string placement, bool noLimits = false)
        {
            return initialized && (noLimits || !LimitReached) && networks.Any(network => network.IsRewardedVideoAvailable(placement));
        }

        /// <summary>
        /// Shows a rewarded video of the first network that has one; false when none could be shown.
        /// </summary>
        public bool ShowRewardedVideo(Action<ShowResult, int, string, double> callback, string placement)
        {
            if (!initialized)
            {
                return false;
            }

            var network = networks.FirstOrDefault(n => n.IsRewardedVideoAvailable(placement));
            return network != null && network.ShowRewardedVideo(callback, placement);
        }

        public void RequestInterstitial()
        {
            foreach (var network in networks)
            {
                network.RequestInterstitial();
            }
        }

        public bool IsInterstitialAvailable(string placement)
        {
            return initialized && networks.Any(network => network.IsInterstitialAvailable(placement));
        }

        public bool ShowInterstitial(string placement)
        {
            if (!initialized)
            {
                return false;
            }

            var network = networks.FirstOrDefault(n => n.IsInterstitialAvailable(placement));
            return network != null && network.ShowInterstitial(placement);
        }

        /// <summary>
        /// Shows the promo of the first network that has it; completes at once when none has.
        /// </summary>
        public Task ShowPromoAsync(string placement)
        {
            var network = initialized ? networks.FirstOrDefault(n => n.IsPromoAvailable(placement)) : null;
            return network != null ? network.ShowPromoAsync(placement) : Task.CompletedTask;
        }

        private void OnNetworkRewardedVideoAvailable()
        {
            onRewardedVideoAvailable?.Invoke();
        }

        private void OnNetworkRewardedVideoWatched()
        {
            data.videoWatchedCount++;
            onRewardedVideoWatched?.Invoke();
            if (LimitReached)
            {
                UpdateAdverticementEnabled_Callback?.Invoke();
            }
        }
    }
}
