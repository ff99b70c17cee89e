using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public sealed class FreeSkipSettings : ISkipSettings
    {
        private static FreeSkipSettings instance;

        private FreeSkipSettings()
        {
            // Singleton
        }

        public static ISkipSettings Instance => instance != null ? instance : (instance = new FreeSkipSettings());

        /// <summary>
        /// With float.MaxValue every positive timeLeft is under the free threshold, and SkipRatio 1
        /// makes the result Skipped, never SkippedPartly, with no charge.
        /// </summary>
        public float FreeSkipThreshold => float.MaxValue;
        public float AdvertisementSkipThreshold => 0f;

        public bool AllowSkipForAdvertisement => false;

        public string AdvertisementPlacement => string.Empty;

        public float SkipRatio => 1f;

        public Cost CalculateCostForTime(float timeLeft) => null;
    }
}
