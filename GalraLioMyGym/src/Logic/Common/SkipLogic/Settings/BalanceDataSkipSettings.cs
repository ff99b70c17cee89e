/*
 * Adapts a SkipSettingsBalance record to ISkipSettings, exposing its thresholds and ratio directly
 * and pricing a skip in FitBucks through an overridable CostAmount formula. The careerist subclass
 * changes only the multiplier in that formula.
 */
using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public class BalanceDataSkipSettings : ISkipSettings
    {
        protected SkipSettingsBalance balanceData;

        public BalanceDataSkipSettings(SkipSettingsBalance balanceData)
        {
            this.balanceData = balanceData;
        }

        public float FreeSkipThreshold => balanceData.freeSkipThreshold;
        public float AdvertisementSkipThreshold => balanceData.advertisementSkipThreshold;
        /// <summary>
        /// Advertisement skips are allowed exactly when a placement name is configured.
        /// </summary>
        public bool AllowSkipForAdvertisement => !string.IsNullOrEmpty(balanceData.skipForAdvertisementPlacement);
        public string AdvertisementPlacement => balanceData.skipForAdvertisementPlacement;
        public float SkipRatio => balanceData.skipRatio;
        public float SkipCostPerMinute => balanceData.skipCostPerMinute;
        /// <summary>
        /// Returns null, meaning no price, for non-positive time or a non-positive
        /// skipCostPerMinute.
        /// </summary>
        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            if(timeLeft <=0)
                return null;


            float skipCostPerMinute = balanceData.skipCostPerMinute;
            if(skipCostPerMinute<=0)
                return null;

            int costAmount = CostAmount(timeLeft);
            return new ItemPrice(CurrencyExt.Of<FitBucks>(costAmount), 0);
        }

        protected virtual int CostAmount(float timeLeft)
        {
            // skipCostPerMinute serves as an exponent on the time divided by 1000: timeLeft 8000
            // with exponent 0.5 gives 5 × 8^0.5 ≈ 14.1, truncated to 14; results below 1 become 1.
            return Math.Max(1, (int) (5 * Math.Pow(timeLeft * 0.001f, balanceData.skipCostPerMinute)));
        }
    }

    public sealed class BalanceDataSkipSettingsForCareerist : BalanceDataSkipSettings
    {
        public BalanceDataSkipSettingsForCareerist(SkipSettingsBalance balanceData) : base(balanceData)
        {
        }

        protected override int CostAmount(float timeLeft)
        {
            // Same curve with balanceData.param1 as the multiplier instead of 5.
            return Math.Max(1, (int)(balanceData.param1 * Math.Pow(timeLeft * 0.001f, balanceData.skipCostPerMinute)));
        }
    }
}
