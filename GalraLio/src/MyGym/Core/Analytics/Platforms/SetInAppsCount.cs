/*
 * Callback type taking a single integer count of in-app purchases.
 */
namespace GalraLio.MyGym.Core.Analytics.Platforms
{
	public delegate void SetInAppsCount(int count);
}
