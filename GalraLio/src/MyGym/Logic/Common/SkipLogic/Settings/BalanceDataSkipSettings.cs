/*
 * ISkipSettings backed by a SkipSettingsBalance object. Every threshold and ratio is read from
 * that object on each access, so later changes to it show through, and advertisement skips are
 * allowed exactly when it names a placement.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class BalanceDataSkipSettings : ISkipSettings
    {
        private readonly SkipSettingsBalance balanceData;

        public BalanceDataSkipSettings(SkipSettingsBalance balanceData)
        {
            this.balanceData = balanceData;
        }

        public float FreeSkipThreshold => this.balanceData.freeSkipThreshold;

        public float AdvertisementSkipThreshold => this.balanceData.advertisementSkipThreshold;

        public bool AllowSkipForAdvertisement => !string.IsNullOrEmpty(this.balanceData.skipForAdvertisementPlacement);

        public string AdvertisementPlacement => balanceData.skipForAdvertisementPlacement;

        public float SkipRatio => balanceData.skipRatio;

        public float SkipCostPerMinute => this.balanceData.skipCostPerMinute;

        public Cost CalculateCostForTime(float timeLeft)
        {
            if (timeLeft <= 0.0f)
            {
                return null;
            }

            var skipCostPerMinute = this.balanceData.skipCostPerMinute;

            if (skipCostPerMinute <= 0)
            {
                return null;
            }

            // The price grows as a power of time. With timeLeft 1250 the base is 1250 × 0.0008 =
            // 1, so the result is 5 whatever skipCostPerMinute is; with timeLeft 2500 and
            // skipCostPerMinute 2 it is 5 × 2² = 20. Truncation can give 0, and Max lifts that to
            // 1.
            var bucksValue = System.Math.Max(1, (int)(5 * System.Math.Pow(timeLeft * 0.0008f, skipCostPerMinute)));

            return new Cost(Cost.CostType.BucksOnly, buxs: bucksValue, coins: 0);
        }
    }
}
