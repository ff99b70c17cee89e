/*
 * Decides and performs skips of a remaining time using the rules in an ISkipSettings. TrySkipAsync
 * tries three paths in order: first a free skip at or under the free threshold, then a rewarded
 * video when ads are allowed, the player's level is high enough, the time fits the ad threshold
 * and a video is available, and last paying the computed cost from the player's profile.
 * GetSkipMode and GetSkipCost predict the same choice and price for display without acting, using
 * the same checks and rounding.
 */
using System.Threading.Tasks;
using UnityEngine;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Facade;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Strategies
{
    public class DefaultSkipStrategy : ISkipStrategy
    {
        [Inject]
        public LogicAdvertisements LogicAdvertisements { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings skipSettings, float timeLeft, string contextTag)
        {
            // Any positive SkipRatio enables skipping; a ratio of 0 or less matches no case and
            // ends in Failed.
            var skipMode = skipSettings.SkipRatio > 0.0f ? SkipMode.CostOrFree : SkipMode.Disabled;
            switch (skipMode)
            {
                case SkipMode.CostOrFree:
                    // With a ratio below 1 every successful path reports SkippedPartly instead of
                    // Skipped.
                    var willNotRandomize = skipSettings.SkipRatio >= 1f;
                    if (timeLeft <= 0.0f || timeLeft <= skipSettings.FreeSkipThreshold)
                    {
                        return willNotRandomize ? SkipResult.Skipped : SkipResult.SkippedPartly;
                    }
                    if (skipSettings.AllowSkipForAdvertisement && PlayerProfile.level >= DataTables.instance.balanceData.Advertisement.skipsStartLevel &&
                        timeLeft <= skipSettings.AdvertisementSkipThreshold && LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement))
                    {
                        var taskCompletionSource = new TaskCompletionSource<SkipResult>();
                        // The video callback completes the task. If ShowRewardedVideo returns
                        // false, the code falls through to the paid path instead of failing.
                        if (LogicAdvertisements.ShowRewardedVideo((result, cost) => taskCompletionSource.SetResult(result ? (willNotRandomize ? SkipResult.Skipped : SkipResult.SkippedPartly) : SkipResult.Failed), placement: skipSettings.AdvertisementPlacement))
                        {
                            return await taskCompletionSource.Task;
                        }
                    }
                    // Only the SkipRatio share of the time is priced: timeLeft 100 with ratio 0.5
                    // is priced as 50 seconds.
                    var timeToSkip = Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio);
                    var costToSkipTime = skipSettings.CalculateCostForTime(timeToSkip);
                    // A null or free cost skips without charge. Otherwise the skip succeeds only
                    // if SpendMoney accepts the charge, which is tagged "Skip" with the caller's
                    // context.
                    if (costToSkipTime == null || costToSkipTime.isFree ||
                        this.PlayerProfile.SpendMoney(costToSkipTime.ToItemPrice(), new MoneyInfo("Skip", contextTag)))
                    {
                        return willNotRandomize ? SkipResult.Skipped : SkipResult.SkippedPartly;
                    }
                    break;
            }

            return SkipResult.Failed;
        }

        public SkipMode GetSkipMode(ISkipSettings skipSettings, float timeLeft)
        {
            if (skipSettings.SkipRatio <= 0.0f || timeLeft <= 0.0f)
            {
                return SkipMode.Disabled;
            }

            // Under the free threshold this still reports CostOrFree, not a separate free mode;
            // GetSkipCost returns null for the same case.
            if (timeLeft <= 0.0f || timeLeft <= skipSettings.FreeSkipThreshold)
            {
                return SkipMode.CostOrFree;
            }

            if (skipSettings.AllowSkipForAdvertisement && PlayerProfile.level >= DataTables.instance.balanceData.Advertisement.skipsStartLevel && timeLeft <= skipSettings.AdvertisementSkipThreshold &&
                LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement))
            {
                return SkipMode.Advertisement;
            }

            return SkipMode.CostOrFree;
        }

        public Cost GetSkipCost(ISkipSettings skipSettings, float timeLeft)
        {
            if (skipSettings.SkipRatio <= 0.0f || timeLeft <= 0.0f)
            {
                return null;
            }

            if (timeLeft <= skipSettings.FreeSkipThreshold)
            {
                return null;
            }

            var timeToSkip = Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio);

            return skipSettings.CalculateCostForTime(timeToSkip);
        }
    }
}
