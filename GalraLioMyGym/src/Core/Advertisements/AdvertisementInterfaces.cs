using System;
using System.Threading.Tasks;
using UnityEngine.Advertisements;

namespace GalraLio.MyGym.Core.Advertisements
{
    public delegate void OnRewardedVideoAvailable();

    public delegate void OnRewardedVideoWatched();

    public delegate void OnInterstitialAvailable();

    /// <summary>
    /// Exposes only whether any tutorial is running, not which one.
    /// </summary>
    public interface ITutorialStateProvider
    {
        bool IsAnyTutorialRunning { get; }
    }

    /// <summary>
    /// One ad network (see UnityAdsScript): rewarded videos, interstitials and promo placements.
    /// The rewarded-video callback gets the result, the reward count, the reward currency name and
    /// the eCPM.
    /// </summary>
    public interface IPromoAdsNetwork
    {
        event OnRewardedVideoAvailable onRewardedVideoAvailable;
        event OnRewardedVideoWatched onRewardedVideoWatched;

        void Init(bool canUsePersonalData);
        void UpdateAds();
        void SetupCurLevel(int level);
        void SetupInAppsCount(int count);

        void RequestRewardedVideo();
        bool IsRewardedVideoAvailable(string placement);
        bool ShowRewardedVideo(Action<ShowResult, int, string, double> callback, string placement = null);

        void RequestInterstitial();
        bool IsInterstitialAvailable(string placement);
        bool ShowInterstitial(string placement);

        bool IsPromoAvailable(string placement);
        Task ShowPromoAsync(string placement);
    }
}
