/*
 * Supplies the Android implementations behind the platform interfaces: an IAP manager backed by
 * AndroidInAppStore and built from the given entries, fixed analytics key and secret strings, and
 * the Google Play page URL for this app.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data.IAP;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Factory which creates IAP subsystem for android platform.
    /// </summary>
    public class AndroidPlatform : IInAppStoreFactory, IGameAnalyticsKeysProvider, IStoreUrlProvider
    {
        public IAPManager CreateInAppManager(IDictionary<string, IAPEntryData> entries)
        {
            return new AndroidInAppStore(entries);
        }
    
        public string GameKey
        {
            get 
            {
                return "YOUR_GAME_KEY";
            }
        }

        public string GameSecret
        {
            get 
            {
                return "YOUR_GAME_SECRET";
            }
        }

        public string StoreUrl
        {
            get
            {
                // The app identifier is URL-escaped before it goes into the id parameter of the
                // Play Store details link.
                return string.Format("http://play.google.com/store/apps/details?id={0}", UnityEngine.WWW.EscapeURL(UnityEngine.Application.identifier));
            }
        }
    }
}
