/*
 * Decides how a timed wait can be skipped under a given ISkipSettings, checking in a fixed order.
 * A non-positive SkipRatio disables skipping, and time within the free threshold skips for
 * nothing. An available rewarded video within the advertisement threshold offers an ad skip;
 * otherwise the player pays for the time left after the ratio is applied. TrySkipAsync performs
 * the skip, while GetSkipMode and GetSkipCost report the same decision without showing ads or
 * spending money.
 */
using System;
using System.Threading.Tasks;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Strategies
{
    public class DefaultSkipStrategy : ISkipStrategy
    {
        [Inject]
        public Shop.Facade.LogicAdvertisements LogicAdvertisements { get; set; }

        [Inject]
        public IPlayerProfileManager PlayerProfile { get; set; }

        public async Task<SkipResult> TrySkipAsync(ISkipSettings skipSettings, float timeLeft, string contextTag)
        {
            if(skipSettings.SkipRatio <= 0)
                return SkipResult.Failed;

            // Non-positive time counts as already done and returns Skipped, while GetSkipMode
            // reports Disabled for the same input.
            if (timeLeft <= 0 || timeLeft <= skipSettings.FreeSkipThreshold)
                return SkipResult.Skipped;

            if (skipSettings.AllowSkipForAdvertisement
                && PlayerProfile.level >= DataTables.instance.AdvertisementBalance.skipsStartLevel
                && timeLeft <= skipSettings.AdvertisementSkipThreshold
                && LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement)
            ) {
                // The ad's callback result is bridged into the awaited task: success maps to
                // Skipped or SkippedPartly by the ratio, failure to Failed.
                TaskCompletionSource<SkipResult> tcs = new TaskCompletionSource<SkipResult>();

                Action<bool, Cost> callback = (result, cost) =>
                {
                    tcs.SetResult(result
                        ? (skipSettings.SkipRatio < 1 ? SkipResult.SkippedPartly : SkipResult.Skipped)
                        : SkipResult.Failed
                    );
                };

                // If the video cannot be shown, the method falls through to Failed without trying
                // the paid path.
                if (LogicAdvertisements.ShowRewardedVideo(callback, skipSettings.AdvertisementPlacement))
                {
                    return await tcs.Task;
                }
            }
            else
            {
                // Only the part left after the ratio is priced: timeLeft 100 with SkipRatio 0.5
                // prices 50.
                int resultingTimeLeft = Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio);
                ItemPrice skipCost = skipSettings.CalculateCostForTime(resultingTimeLeft);
                // No price or a free price skips without spending.
                if (skipCost == null || skipCost.IsFree)
                {
                    return skipSettings.SkipRatio < 1 ? SkipResult.SkippedPartly : SkipResult.Skipped;
                }

                // A failed payment falls through to Failed.
                if (PlayerProfile.SpendMoney(skipCost, new SpendingInfo("Skip", contextTag)))
                {
                    return skipSettings.SkipRatio < 1 ? SkipResult.SkippedPartly : SkipResult.Skipped;
                }
            }

            return SkipResult.Failed;
        }

        public SkipMode GetSkipMode(ISkipSettings skipSettings, float timeLeft)
        {
            if (skipSettings.SkipRatio <= 0 || timeLeft <= 0)
                return SkipMode.Disabled;

            if (timeLeft <= 0 || timeLeft <= skipSettings.FreeSkipThreshold)
                return SkipMode.CostOrFree;

            if (skipSettings.AllowSkipForAdvertisement
                && PlayerProfile.level >= DataTables.instance.AdvertisementBalance.skipsStartLevel
                && timeLeft <= skipSettings.AdvertisementSkipThreshold
                && LogicAdvertisements.IsRewardedVideoAvailable(skipSettings.AdvertisementPlacement))
            {
                return SkipMode.Advertisement;
            }

            return SkipMode.CostOrFree;
        }

        public ItemPrice GetSkipCost(ISkipSettings skipSettings, float timeLeft)
        {
            if (skipSettings.SkipRatio <= 0 || timeLeft <= 0)
                return null;

            if (timeLeft <= 0 || timeLeft <= skipSettings.FreeSkipThreshold)
                return null;

            // Priced on the reduced time, matching the paid path of TrySkipAsync.
            return skipSettings.CalculateCostForTime(Mathf.RoundToInt(timeLeft * skipSettings.SkipRatio));
        }
    }
}
