/*
 * Skip tuning values: free and advertisement thresholds, a skip ratio, whether ads may be used to
 * skip, the ad placement, and a cost computed from the time left.
 */
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.Logic.Common.SkipLogic.Settings
{
	public interface ISkipSettings
	{
		float FreeSkipThreshold { get; }
		float AdvertisementSkipThreshold { get; }
		
		float SkipRatio { get; }
		bool AllowSkipForAdvertisement { get; }

		string AdvertisementPlacement { get; }

		Cost CalculateCostForTime(float timeLeft);
	}
}
