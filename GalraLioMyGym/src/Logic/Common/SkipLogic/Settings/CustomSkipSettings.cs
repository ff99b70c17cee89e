/*
 * Holds skip settings as freely assignable properties, defaulting to no free or advertisement
 * skip, full ratio and zero cost, which makes CalculateCostForTime return null until
 * SkipCostPerMinute is set above 0.
 */
using System;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class CustomSkipSettings : ISkipSettings
    {
        public float FreeSkipThreshold { get; set; } = 0;
        public string AdvertisementPlacement { get; set; }
        public float AdvertisementSkipThreshold { get; set; } = 0;
        public bool AllowSkipForAdvertisement { get; set; } = false;
        public float SkipRatio { get; set; } = 1;
        public float SkipCostPerMinute { get; set; } = 0;


        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            if (timeLeft <= 0)
                return null;

            float skipCostPerMinute = SkipCostPerMinute;
            if (skipCostPerMinute <= 0)
                return null;

            // Cost grows with the square root of time: timeLeft 3600 at cost 1 gives sqrt(60) ≈
            // 7.75, truncated to 7, and never below 1.
            int costAmount = Math.Max(1, (int) (Mathf.Sqrt(Mathf.RoundToInt(timeLeft) * skipCostPerMinute/60)));
            return new ItemPrice(CurrencyExt.Of<FitBucks>(costAmount), 0);
        }

    }
}
