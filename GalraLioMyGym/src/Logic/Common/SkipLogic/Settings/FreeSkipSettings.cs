/*
 * Provides one shared settings instance under which every skip is free: with FreeSkipThreshold at
 * float.MaxValue, DefaultSkipStrategy treats any remaining time as within the free threshold.
 */
using GalraLio.MyGym.Logic.Shop.Items;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class FreeSkipSettings : ISkipSettings
    {
        private static FreeSkipSettings instance;

        public float FreeSkipThreshold => float.MaxValue;
        public float AdvertisementSkipThreshold => 0;
        public bool AllowSkipForAdvertisement => false;
        public string AdvertisementPlacement => string.Empty;
        public float SkipRatio => 1;

        private FreeSkipSettings()
        {
            
        }

        public static ISkipSettings Instance => instance ?? (instance = new FreeSkipSettings());


        /// <summary>
        /// Never priced, since under these settings skips take the free path.
        /// </summary>
        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            return null;
        }
    }
}
