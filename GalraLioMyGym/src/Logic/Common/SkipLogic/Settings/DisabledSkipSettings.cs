/*
 * Provides one shared settings instance that turns skipping off: its SkipRatio of 0 makes
 * DefaultSkipStrategy fail every skip and report the Disabled mode, and it never yields a price.
 */
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class DisabledSkipSettings : ISkipSettings
    {
        private static DisabledSkipSettings instance;

        public float FreeSkipThreshold => 0;
        public float AdvertisementSkipThreshold => 0;
        public bool AllowSkipForAdvertisement => false;
        public string AdvertisementPlacement => string.Empty;
        public float SkipRatio => 0;

        private DisabledSkipSettings()
        {
            
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static ISkipSettings Instance => instance ?? (instance = new DisabledSkipSettings());


        public ItemPrice CalculateCostForTime(float timeLeft)
        {
            return null;
        }
    }
}
