/// <summary>
/// Factory of AppodealAdsClient
/// </summary>
using AppodealAds.Unity.Common;
using AppodealAds.Unity.Android;

namespace AppodealAds.Unity
{
    class AppodealAdsClientFactory
    {
        /// <summary>
        /// Always returns a new Android client, whatever platform the app runs on.
        /// </summary>
        internal static IAppodealAdsClient GetAppodealAdsClient()
        {
            return new AndroidAppodealClient();
        }
    }
}
