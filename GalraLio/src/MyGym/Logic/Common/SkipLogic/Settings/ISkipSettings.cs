/*
 * Values a skip strategy reads: the free and ad time thresholds, the ad placement, the share of
 * remaining time a skip covers, and the price for a given time.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Shop.Items;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
    public interface ISkipSettings
    {
        float FreeSkipThreshold { get; }
        float AdvertisementSkipThreshold { get; }
        bool AllowSkipForAdvertisement { get; }
        string AdvertisementPlacement { get; }
        float SkipRatio { get; }
        ItemPrice CalculateCostForTime(float timeLeft);
    }
}
