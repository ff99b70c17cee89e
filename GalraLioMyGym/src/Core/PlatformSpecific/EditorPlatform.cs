/*
 * Platform overrides that give an EditorInAppStore for purchases, empty game key, secret and
 * Appodeal key, placeholder strings for DevToDev and Unity Ads, and store URL text saying it is
 * not available. Facebook is the only social network, and Networks builds a new list on every
 * read.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.IAP;
using GalraLio.MyGym.Core.Social.Networks;

namespace GalraLio.MyGym.Core.PlatformSpecific
{
    public class EditorPlatform : Platform
    {
        public override IAPManager CreateInAppManager()
        {
            return new EditorInAppStore();
        }

        public override string GameKey => string.Empty;

        public override string GameSecret => string.Empty;

        public override string DevToDevKey => "Dummy";

        public override string DevToDevSecret => "Dummy";

        public override string UnityAdsId => "UNITY_ADS_GAME_ID";

        public override string AppodealKey => string.Empty;

        protected override string StoreUrl => "Not available in editor";

        public override List<SocialNetwork> Networks
        {
            get
            {
                return new List<SocialNetwork>
                {
                    new FacebookNetwork()
                };
            }
        }
    }
}
