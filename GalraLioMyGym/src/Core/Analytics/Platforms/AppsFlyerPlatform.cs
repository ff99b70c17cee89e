/*
 * Forwards a subset of manager events to the AppsFlyer SDK. The SDK is configured and started in
 * the constructor, which the manager calls during discovery, so InitAsync has nothing left to do
 * and reports success. Purchases, level-ups, tutorial completion, rating and rewarded-video views
 * are mapped to AppsFlyer in-app events. Other events have no handler here.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Debug = GalraLio.Debug;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class AppsFlyerPlatform : IAnalyticsPlatform
    {
        private static readonly string k = "YOUR_APPSFLYER_DEV_KEY";
        private static readonly string appId = "YOUR_APP_ID";
        private static readonly string gcmN = "YOUR_GCM_PROJECT_NUMBER";
        
        /// <summary>
        /// Shared empty parameter set for events that carry no data; nothing writes to it.
        /// </summary>
        private static readonly Dictionary<string, string> dummyParams = new Dictionary<string, string>();

        public AppsFlyerPlatform(IAnalyticsPlatformController controller)
        {
            Initialize(controller);

            controller.onSetCustomerId += OnSetCustomerId;
            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
            controller.onGameEvent += OnGameEvent;
            controller.onMultiParameterGameEvent += OnMultiParameterGameEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
        }

        Task<bool> IAnalyticsPlatform.InitAsync()
        {
            return Task.FromResult(true);
        }

        private void OnSetCustomerId(string id)
        {
            AppsFlyer.setCustomerUserID(id);
        }

        private void OnBusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId)
        {
            // Revenue is formatted with the invariant culture, so 4.99 is sent as "4.99" whatever
            // the device locale. Quantity is always "1".
            var _params = new Dictionary<string, string>(8)
            {
                { AFInAppEvents.CURRENCY, currency },
                { AFInAppEvents.REVENUE, amount.ToString(CultureInfo.InvariantCulture) },
                { AFInAppEvents.QUANTITY, "1" },
                { AFInAppEvents.CONTENT_TYPE, info.ItemType },
                { AFInAppEvents.CONTENT_ID, info.ItemId },
                { AFInAppEvents.RECEIPT_ID, transactionId }
            };

            AppsFlyer.setCurrencyCode(currency);
            AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, _params);
        }

        private void OnGameEvent(string eventName)
        {
            // Only this plain game event is forwarded; all others are ignored.
            if (eventName == "RateUS")
            {
                AppsFlyer.trackRichEvent(AFInAppEvents.RATE, dummyParams);
            }
        }

        private void OnMultiParameterGameEvent(string eventName, GameEventParam[] parameters)
        {
            switch (eventName)
            {
                case "Watch VideoAd":
                    // When no "Ad Source" parameter exists, FirstOrDefault returns a default
                    // struct with a null value, and the event is sent without a placement.
                    var foundAdPlace = parameters.FirstOrDefault(p => p.paramName == "Ad Source");
                    if (foundAdPlace.value != null)
                    {
                        AppsFlyer.trackRichEvent("video_ad_watched",
                                                 new Dictionary<string, string> {{"placement", foundAdPlace.value.ToString()}});
                    }
                    else
                    {
                        AppsFlyer.trackRichEvent("video_ad_watched", dummyParams);
                    }
                    break;
            }
        }

        private void OnProgressionEvent(int level)
        {
            var _params = new Dictionary<string, string>
            {
                { AFInAppEvents.LEVEL, level.ToString() }
            };

            AppsFlyer.trackRichEvent(AFInAppEvents.LEVEL_ACHIEVED, _params);
            // Also sends a per-level event with the level padded to two digits: level 7 gives
            // "level_achieved_07" and level 120 gives "level_achieved_120".
            AppsFlyer.trackRichEvent($"level_achieved_{level:D2}", dummyParams);
        }

        private void OnTutorialFinishEvent()
        {
            var _params = new Dictionary<string, string>
            {
                { AFInAppEvents.SUCCESS, "true" }
            };

            AppsFlyer.trackRichEvent(AFInAppEvents.TUTORIAL_COMPLETION, _params);
        }

        /// <summary>
        /// Sets the key, app id and GCM project number, then starts tracking with the same key.
        /// </summary>
        private void Initialize(IAnalyticsPlatformController controller)
        {
            AppsFlyer.setAppsFlyerKey(k);
            AppsFlyer.setAppID(appId);
            AppsFlyer.setGCMProjectNumber(gcmN);
            AppsFlyer.init(k, "AppsFlyerTrackerCallbacks");
        }
    }
}
