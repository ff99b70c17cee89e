// Stand-in for the Appodeal Unity plugin's client layer (AppodealAds.Unity.Common and .Android):
// the client interface and its Android client, whose ad network serves a blank ad of every type,
// always loaded.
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
        /// <summary>The blank ad of every type is loaded.</summary>
        public bool isLoaded(int adTypes) { return true; }
    }
}
