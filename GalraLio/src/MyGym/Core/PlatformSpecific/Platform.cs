/*
 * Each provider interface member forwards to an abstract member that a subclass fills in.
 * OpenStore passes StoreUrl to Application.OpenURL. The explicit interface implementations expose
 * the protected StoreUrl and the Networks list as IEnumerable.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Social;
using GalraLio.MyGym.Core.Social.Networks;
using UnityEngine;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    /// <summary>
    /// Base class for store platforms. Subclasses supply the store URL, the in-app manager, the
    /// analytics and ads keys and the platform's social networks.
    /// </summary>
    public abstract class Platform : IStoreOpener, IStoreUrlProvider, IGameAnalyticsKeysProvider, IUnityAdsIdProvider, ISocialNetworksProvider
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

        /// <summary>
        /// The explicit implementation lets IStoreUrlProvider callers read the URL while it stays
        /// protected on the class itself.
        /// </summary>
        string IStoreUrlProvider.StoreUrl => StoreUrl;

        public abstract string GameKey { get; }
        public abstract string GameSecret { get; }

        public abstract string DevToDevKey { get; }
        public abstract string DevToDevSecret { get; }
        public abstract string UnityAdsId { get; }
        public abstract string AppodealKey { get; }

        public abstract List<SocialNetwork> Networks { get; }

        IEnumerable<SocialNetwork> ISocialNetworksProvider.Networks => Networks;

        /// <summary>
        /// The base does nothing with the path; any behaviour comes from a platform override.
        /// </summary>
        public virtual void MarkFileAsNonBackUpable(string path) {}
    }
}
