/*
 * ISkipSettings with plain settable values, for building skip rules in code. SkipRatio defaults to
 * 1, and every other value starts at zero, false or null.
 */
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class CustomSkipSettings : ISkipSettings
    {
        public float SkipRatio { get; set; } = 1.0f;
        public float FreeSkipThreshold { get; set; }

        public float AdvertisementSkipThreshold { get; set; }

        public bool AllowSkipForAdvertisement { get; set; }

        public string AdvertisementPlacement { get; set; }

        public float SkipCostPerMinute { get; set; }

        public Cost CalculateCostForTime(float timeLeft)
        {
            if (timeLeft <= 0.0f)
            {
                return null;
            }

            var skipCostPerMinute = this.SkipCostPerMinute;

            if (skipCostPerMinute <= 0)
            {
                return null;
            }

            // The cost is the square root of rounded seconds × rate / 60, truncated and at least
            // 1. For example, timeLeft 600 with SkipCostPerMinute 6 gives √60 ≈ 7.7, so 7 bucks.
            var bucksValue = System.Math.Max(1, (int)Mathf.Sqrt(Mathf.RoundToInt(timeLeft) * skipCostPerMinute / 60));

            return new Cost(Cost.CostType.BucksOnly, buxs: bucksValue, coins: 0);
        }
    }
}
