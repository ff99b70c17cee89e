/*
 * Sends analytics to the AppsFlyer SDK. The constructor configures and starts the SDK, then
 * subscribes to five controller events. A purchase becomes an af_purchase rich event, a level
 * becomes af_level_achieved, and a finished tutorial becomes af_tutorial_completion. A customer id
 * sets the SDK user id, and of the plain game events only "RateUS" is forwarded, as af_rate.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class AppsFlyerPlatform : IAnalyticsPlatform
    {
        static readonly string k = "YOUR_APPSFLYER_DEV_KEY";

        static readonly string appId = "YOUR_APP_ID";
        static readonly string gcmN = "YOUR_GCM_PROJECT_NUMBER";

        public AppsFlyerPlatform(IAnalyticsPlatformController controller)
        {
            // Initialize runs before the handlers are attached, so the SDK is configured before
            // any event can reach it.
            Initialize(controller);

            controller.onSetCustomerId += OnSetCustomerId;
            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
            controller.onGameEvent += OnGameEvent;
            controller.onTutorialFinishEvent += OnTutorialFinishEvent;
        }

        void OnSetCustomerId(string id)
        {
            AppsFlyer.setCustomerUserID(id);
        }

        void OnBusinessEvent(string currency, decimal amount, MoneyInfo info, string cartType, string receiptInApp,
                             string transactionId)
        {
            var evt = new Dictionary<string, string>(8);

            evt.Add("af_currency", currency);
            // The invariant culture keeps a dot as the decimal separator whatever the device
            // locale, e.g. 4.99 is sent as "4.99", never "4,99".
            evt.Add("af_revenue", amount.ToString(CultureInfo.InvariantCulture));
            // Quantity is always reported as one; cartType and receiptInApp are not sent.
            evt.Add("af_quantity", "1");
            evt.Add("af_content_type", info.itemType);
            evt.Add("af_content_id", info.itemId);
            evt.Add("af_receipt_id", transactionId);

            // The currency is set on the SDK as well as put in the event dictionary, and both
            // happen before the event is tracked.
            AppsFlyer.setCurrencyCode(currency);
            AppsFlyer.trackRichEvent("af_purchase", evt);
        }

        void OnGameEvent(string eventName)
        {
            if (eventName == "RateUS")
            {
                AppsFlyer.trackEvent("af_rate", string.Empty);
            }
        }

        void OnProgressionEvent(int level)
        {
            var evt = new Dictionary<string, string>(1);

            evt.Add("af_level", level.ToString());

            AppsFlyer.trackRichEvent("af_level_achieved", evt);
        }

        void OnTutorialFinishEvent()
        {
            var evt = new Dictionary<string, string>(1);

            evt.Add("af_success", "true");

            AppsFlyer.trackRichEvent("af_tutorial_completion", evt);
        }

        void Initialize(IAnalyticsPlatformController controller)
        {
            AppsFlyer.setAppsFlyerKey(k);
            AppsFlyer.setAppID(appId);
            AppsFlyer.setGCMProjectNumber(gcmN);
            AppsFlyer.init(k);
        }
    }
}
