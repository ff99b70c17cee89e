/*
 * Sends purchases and level-ups from two analytics controller events to the Facebook SDK. Both
 * handlers skip the event while FB.IsInitialized is false, and a purchase is also written to the
 * controller's LogEvent.
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public sealed class FacebookAnalyticsPlatform : IAnalyticsPlatform
    {
        IAnalyticsPlatformController controller;

        public FacebookAnalyticsPlatform(IAnalyticsPlatformController controller)
        {
            this.controller = controller;

            controller.onBusinessEvent += OnBusinessEvent;
            controller.onProgressionEvent += OnProgressionEvent;
        }

        void OnBusinessEvent(string currency, decimal amount, MoneyInfo info, string cartType, string receiptInApp,
                             string transactionId)
        {
            // The decimal amount is converted to float once and used both in the log text and in
            // LogPurchase.
            float fAmount = (float)amount;
            var contentData = new Dictionary<string, object>(1);

            // The item type becomes the key and the item id its value, as the one entry of the
            // content data.
            contentData.Add(info.itemType, info.itemId);

            if (FB.IsInitialized)
            {
                controller.LogEvent("Facebook LogPurchase", "fuchsia", $"currency: {currency}, amount: {fAmount}, money info: {info}");
                FB.LogPurchase(fAmount, currency, contentData);
            }
        }

        void OnProgressionEvent(int newLevel)
        {
            if (FB.IsInitialized)
            {
                FB.LogAppEvent("fb_mobile_level_achieved", newLevel);
            }
        }
    }
}
