// Stand-in for the Appodeal Unity plugin's client layer (AppodealAds.Unity.Common and .Android):
// the client interface and its Android client; there is no ad network here, so no ad is ever
// loaded or ready.
namespace AppodealAds.Unity.Common
{
    public interface IAppodealAdsClient
    {
        bool isLoaded(int adTypes);
    }
}

namespace AppodealAds.Unity.Android
{
    using AppodealAds.Unity.Common;

    public class AndroidAppodealClient : IAppodealAdsClient
    {
        /// <summary>No ad network is reachable, so no ad type is ever loaded.</summary>
        public bool isLoaded(int adTypes) { return false; }
    }
}
