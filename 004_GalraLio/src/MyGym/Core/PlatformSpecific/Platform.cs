using GalraLio.MyGym.Core.IAP;
using UnityEngine;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Base class for store platforms. Subclasses supply the store URL, the in-app manager and the
    /// GameAnalytics keys.
    /// </summary>
    public abstract class Platform : IStoreOpener, IGameAnalyticsKeysProvider
    {
        protected Platform()
        {
        }
        
        public abstract IAPManager CreateInAppManager();

        public void OpenStore()
        {
            Application.OpenURL(StoreUrl);
        }

        protected abstract string StoreUrl { get; }

        public abstract string GameKey { get; }
        public abstract string GameSecret { get; }

        /// <summary>
        /// Does nothing unless a platform overrides it.
        /// </summary>
        public virtual void MarkFileAsNonBackUpable(string path) {}
    }
}
