/*
 * Editor counterpart of the platform factory: purchases go through EditorInAppStore, the analytics
 * key and secret are empty strings, and the store URL is a fixed message rather than a link.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Data.IAP;



namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Factory which creates IAP subsystem for editor platform.
    /// </summary>
    public class EditorPlatform : IInAppStoreFactory, IGameAnalyticsKeysProvider, IStoreUrlProvider
    {
        public IAPManager CreateInAppManager(IDictionary<string, IAPEntryData> entries)
        {
            return new EditorInAppStore(entries);
        }

        public string GameKey { get { return string.Empty; } }
        public string GameSecret { get { return string.Empty; } }
        public string StoreUrl { get { return "Not available in editor"; } }
    }
}
