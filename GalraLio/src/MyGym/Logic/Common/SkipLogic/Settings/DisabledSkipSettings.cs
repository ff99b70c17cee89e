/*
 * Shared ISkipSettings under which nothing can be skipped. SkipRatio 0 makes DefaultSkipStrategy
 * report Disabled and return Failed, ads are off and no cost is ever produced.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class DisabledSkipSettings : ISkipSettings
    {
        private static DisabledSkipSettings instance;

        private DisabledSkipSettings()
        {
            // Singleton
        }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static ISkipSettings Instance => instance != null ? instance : (instance = new DisabledSkipSettings());

        public float FreeSkipThreshold => 0f;

        public float AdvertisementSkipThreshold => 0f;

        public bool AllowSkipForAdvertisement => false;

        public string AdvertisementPlacement => string.Empty;

        public float SkipRatio => 0f;

        public Cost CalculateCostForTime(float timeLeft)
        {
            return null;
        }
    }
}
